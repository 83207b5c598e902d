using System;
using System.Drawing;
using System.Windows.Forms;

namespace Utils
{
    /// <summary>
    /// Sets a control's BackColor at once and restores the colour it had before after
    /// duration_ms. Keeps itself alive through its timer; both changes are marshalled to the
    /// control's thread.
    /// </summary>
    public class BackgroundColorTemporaryChanger
    {
        private readonly Control _control;
        private readonly Color _original;

        public BackgroundColorTemporaryChanger(Control control, Color color, int duration_ms)
        {
            _control = control;
            _original = control.BackColor;
            GuiUtils.SetControlBackcolor(control, color);
            TimerUtils.RunDelayedFunction((sender, e) => GuiUtils.SetControlBackcolor(_control, _original), duration_ms);
        }
    }
}
