using System;
using System.Timers;

namespace Utils
{
    /// <summary>
    /// A System.Timers.Timer that can be paused only if it was running, and resumed.
    /// </summary>
    public class PausableTimer : System.Timers.Timer
    {
        private bool _paused;

        public PausableTimer(double interval_ms) : base(interval_ms)
        {
        }

        /// <summary>True only when PauseIfRunning stopped a running timer.</summary>
        public bool Paused
        {
            get { return _paused; }
        }

        public void ChangeInterval(double interval_ms)
        {
            Interval = interval_ms;
        }

        public void PauseIfRunning()
        {
            if (Enabled)
            {
                Enabled = false;
                _paused = true;
            }
        }

        /// <summary>Starts the timer, whether it was paused or stopped.</summary>
        public void ResumeOrStart()
        {
            _paused = false;
            Enabled = true;
        }
    }
}
