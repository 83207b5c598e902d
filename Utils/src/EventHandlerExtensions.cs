using System;

namespace Utils
{
    /// <summary>Raise a delegate only if it has subscribers, on the calling thread (no marshalling).</summary>
    public static class EventHandlerExtensions
    {
        public static void SafeInvoke(this Action action)
        {
            if (action != null)
                action();
        }

        public static void SafeInvoke<T>(this Action<T> action, T arg)
        {
            if (action != null)
                action(arg);
        }

        public static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
                handler(sender, e);
        }
    }
}
