using System;
using System.Diagnostics;
using System.Threading;

namespace Utils
{
    /// <summary>A deadline timeout_ms from construction, for polling loops.</summary>
    public class Waiter
    {
        private readonly Stopwatch _watch = Stopwatch.StartNew();
        private readonly int _timeout_ms;

        public Waiter(int timeout_ms)
        {
            _timeout_ms = timeout_ms;
        }

        /// <summary>True once the deadline has passed.</summary>
        public bool hit
        {
            get { return _watch.ElapsedMilliseconds >= _timeout_ms; }
        }

        /// <summary>Milliseconds left until the deadline, never negative.</summary>
        public double msecs_left
        {
            get { return Math.Max(0.0, _timeout_ms - _watch.Elapsed.TotalMilliseconds); }
        }

        public int msecs_left_int
        {
            get { return (int)msecs_left; }
        }

        public void WaitForMs(int ms)
        {
            Thread.Sleep(ms);
        }

        /// <summary>Blocks the calling thread (also the UI thread; no message pumping).</summary>
        public static void BlockingWait(int ms)
        {
            Thread.Sleep(ms);
        }

        /// <summary>Polls condition until it is true (returns true) or timeout_ms passes (false).</summary>
        public static bool WaitForConditionWithTimeout(Func<bool> condition, int timeout_ms)
        {
            Waiter waiter = new Waiter(timeout_ms);
            while (!condition())
            {
                if (waiter.hit)
                    return false;
                Thread.Sleep((int)Math.Min(50, Math.Max(1, waiter.msecs_left)));
            }
            return true;
        }
    }
}
