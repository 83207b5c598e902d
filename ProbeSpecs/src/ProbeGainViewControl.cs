/*
 * Shows a ProbeGain as three stacked labels for mode, level and level count. The constructor lays
 * out the labels and shows the unknown gain. SetValues replaces the texts and moves the call onto
 * the UI thread when it comes from another thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProbeSpecs
{
    /// <summary>
    /// Shows the gain of a probe: mode, level in use and number of levels.
    /// </summary>
    public class ProbeGainViewControl : UserControl
    {
        private readonly Label _label_mode = new Label();
        private readonly Label _label_level = new Label();
        private readonly Label _label_count = new Label();

        public ProbeGainViewControl()
        {
            int y = 3;
            foreach (Label l in new Label[] { _label_mode, _label_level, _label_count })
            {
                l.AutoSize = false;
                l.Location = new Point(3, y);
                l.Size = new Size(114, 18);
                l.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                Controls.Add(l);
                // Each label is 18 px tall and placed 20 px below the one before it.
                y += 20;
            }
            SetValues(new ProbeGain());
        }

        /// <summary>
        /// Shows the gain; may be called from any thread.
        /// </summary>
        public void SetValues(ProbeGain gain)
        {
            if (InvokeRequired)
            {
                // Before the window handle exists, BeginInvoke would throw, so the update is
                // dropped.
                if (IsHandleCreated)
                    BeginInvoke(new Action<ProbeGain>(SetValues), gain);
                return;
            }
            // A null gain, or mode None, shows "-" on all three rows. A known mode with level -1
            // (auto) shows "-" only for the level.
            bool known = gain != null && gain.mode != Probes.GainMode.None;
            _label_mode.Text = "Gain: " + (known ? gain.mode.ToString() : "-");
            _label_level.Text = "Level: " + (known && gain.level >= 0 ? gain.level.ToString() : "-");
            _label_count.Text = "Levels: " + (known ? gain.level_count.ToString() : "-");
        }
    }
}
