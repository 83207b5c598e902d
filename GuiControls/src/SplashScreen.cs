using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SplashScreen
{
    /// <summary>
    /// "Please wait" window shown while the UI thread is blocked by long work. It runs on its own
    /// thread with its own message loop, so it keeps painting. ShowSplashScreen opens it (once),
    /// SetStatus changes its text, CloseForm closes it and does nothing when nothing is shown.
    /// </summary>
    public class SplashScreen : Form
    {
        private static readonly object _lock = new object();
        private static SplashScreen _form;
        private static string _status = string.Empty;

        private readonly Label _label;

        private SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 90);
            BackColor = Corporate.Bravevik.Colors.CYLAVAN_ORANGE;
            _label = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.White,
                Text = _status,
            };
            Controls.Add(_label);
            Padding = new Padding(3);
        }

        public static void ShowSplashScreen()
        {
            lock (_lock)
            {
                if (_form != null)
                {
                    return;
                }
                var ready = new ManualResetEvent(false);
                var thread = new Thread(() =>
                {
                    var form = new SplashScreen();
                    form.HandleCreated += (s, e) => ready.Set();
                    _form = form;
                    Application.Run(form);
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // Wait until the window exists, so SetStatus and CloseForm right after reach it.
                ready.WaitOne(5000);
            }
        }

        public static void SetStatus(string text)
        {
            lock (_lock)
            {
                _status = text ?? string.Empty;
                if (_form != null && _form.IsHandleCreated)
                {
                    var form = _form;
                    form.BeginInvoke(new Action(() => form._label.Text = _status));
                }
            }
        }

        public static void CloseForm()
        {
            lock (_lock)
            {
                if (_form != null && _form.IsHandleCreated)
                {
                    var form = _form;
                    form.BeginInvoke(new Action(form.Close));
                }
                _form = null;
                _status = string.Empty;
            }
        }
    }
}
