using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GuiControls
{
    /// <summary>
    /// Picture button with three states: released (BackgroundImage), pushed while the mouse is down,
    /// and latched. A double click toggles the latch (is_pressed) before DoubleClick is raised; a
    /// single click leaves it as it is. PressedImage is shown while pushed or latched.
    /// </summary>
    public class Picture3StateButton : Control
    {
        private bool _mouse_down;

        public Picture3StateButton()
        {
            SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        [DefaultValue(null)]
        public Image PressedImage { get; set; }

        [Browsable(false)]
        public bool is_pressed { get; private set; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _mouse_down = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _mouse_down = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            is_pressed = !is_pressed;
            Invalidate();
            base.OnDoubleClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if ((_mouse_down || is_pressed) && PressedImage != null)
            {
                e.Graphics.Clear(BackColor);
                e.Graphics.DrawImage(PressedImage, ClientRectangle);
            }
        }
    }
}
