using System;
using System.Windows.Forms;

namespace GuiControls
{
    /// <summary>
    /// Read-only text box that shows a running clock: SetTime gives the current time of a remote
    /// device, and the box keeps it ticking once a second from then on.
    /// </summary>
    public class ClockTextBox : TextBox
    {
        private readonly Timer _timer = new Timer();
        private string _format = "G";
        // Device time minus local time; the clock shows DateTime.Now plus this offset.
        private TimeSpan _offset;
        private volatile bool _running;

        public ClockTextBox()
        {
            // The timer is created and started here, on the UI thread, and never stopped: SetTime
            // may come from a worker thread, so it only sets the fields the tick reads.
            _timer.Interval = 1000;
            _timer.Tick += (s, e) => Refresh_Time();
            _timer.Start();
        }

        public void SetFormat(string dateTimeFormat)
        {
            _format = dateTimeFormat;
        }

        public void SetTime(DateTime t)
        {
            _offset = t - DateTime.Now;
            _running = true;
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(Refresh_Time));
            }
        }

        public void StopAndClear()
        {
            _running = false;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => Text = string.Empty));
            }
            else
            {
                Text = string.Empty;
            }
        }

        private void Refresh_Time()
        {
            if (_running)
            {
                Text = (DateTime.Now + _offset).ToString(_format);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
