using System;
using System.Collections.Generic;
using System.Timers;

namespace Utils
{
    public static class TimerUtils
    {
        // Keeps the one-shot timers alive until they fire.
        private static readonly HashSet<Timer> _pending = new HashSet<Timer>();

        /// <summary>Calls handler once, delay_ms from now, on a timer thread. Fire and forget.</summary>
        public static void RunDelayedFunction(ElapsedEventHandler handler, int delay_ms)
        {
            Timer timer = new Timer(Math.Max(1, delay_ms));
            timer.AutoReset = false;
            timer.Elapsed += (sender, e) =>
            {
                lock (_pending)
                    _pending.Remove(timer);
                timer.Dispose();
                handler(sender, e);
            };
            lock (_pending)
                _pending.Add(timer);
            timer.Start();
        }
    }
}
