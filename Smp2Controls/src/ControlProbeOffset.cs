/*
 * Shows the broadband offset reported by the probe of an SMP2 device and lets the user read,
 * measure or autozero it. Every button handler first disables the action buttons and clears the
 * text box. The probe's OnDataUpdated event then calls SetUi, which re-enables the buttons and
 * shows the new offset once the device is connected and the probe info is valid. The copy link
 * follows the text box and is enabled only while it holds text.
 */
using System;
using System.Windows.Forms;
using Smp;
using System.Globalization;
using Utils;

namespace Smp2Controls
{
    /// <summary>
    /// Shows and controls the broadband offset of the connected probe
    /// </summary>
    public partial class ControlProbeOffset : UserControl
    {
        private Smp.SMP2 _smp;
        /// <summary>
        /// Culture whose decimal separator is used to display the offset; SetCulture replaces it.
        /// </summary>
        private CultureInfo _culture = CultureInfo.InvariantCulture;

        public ControlProbeOffset()
        {
            InitializeComponent();
            // No device is set yet, so this leaves every action control disabled.
            SetUi();
        }
        public ControlProbeOffset(Smp.SMP2 smp)
            : this()
        {
            SetDevice(smp);
        }

        #region control callbacks

        private void buttonOffsetAutozeroRecalculate_Click(object sender, EventArgs e)
        {
            DebugUtils.Trace("ControlProbeOffset - Recalculation started");
            DisableAllControls();
        }

        private void buttonProbeControlOffsetRead_Click(object sender, EventArgs e)
        {
            DebugUtils.Trace("ControlProbeOffset - Offset read");
            // The controls stay disabled until the probe reports new data, so no further request
            // can be started before then.
            DisableAllControls();
            _smp.probe.OffsetRead(null);
        }

        private void buttonProbeControlOffsetMeasure_Click(object sender, EventArgs e)
        {
            DebugUtils.Trace("ControlProbeOffset - Offset measurement in progress");
            DisableAllControls();
            _smp.probe.OffsetMeasure(null);
        }

        private void buttonOffsetAutozero_Click(object sender, EventArgs e)
        {
            DebugUtils.Trace("ControlProbeOffset - Offset autozero requested");
            DisableAllControls();
        }

        private void linkLabelProbeCopyOffsetToClipboard_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string s = textBoxProbeOffset.Text;
            if (!string.IsNullOrEmpty(s))
            {
                Clipboard.SetText(s);
            }
        }

        private void textBoxProbeOffset_TextChanged(object sender, EventArgs e)
        {
            // DisableAllControls empties the text box, so this also disables the copy link
            // whenever the buttons are disabled.
            GuiUtils.SetControlEnabledState(linkLabelProbeOffsetCopyToClipboard, !string.IsNullOrEmpty(textBoxProbeOffset.Text));
        }

        #endregion

        public void SetDevice(Smp.SMP2 smp)
        {
            _smp = smp;
            buttonProbeAutozeroBbStart.SetDevice(_smp);
            _smp.probe.OnDataUpdated += probe_OnDataUpdated;
            SetUi();
        }

        public void SetCulture(CultureInfo user_culture)
        {
            _culture = user_culture;
        }

        private void SetUi()
        {
            if (_smp == null || !_smp.comms.is_connected || !_smp.probe.info_is_valid)
            {
                DisableAllControls();
                return;
            }
            GuiUtils.EnableControl(buttonProbeAutozeroBbStart);
            GuiUtils.EnableControl(buttonProbeOffsetRead);
            GuiUtils.EnableControl(buttonProbeOffsetMeasure);
            string offset = _smp.probe.offset;
            // Both comma and dot are mapped to the culture's decimal separator, so "0.25" or
            // "0,25" is shown as "0,25" under a culture that uses a comma.
            offset = offset.Replace(",", _culture.NumberFormat.NumberDecimalSeparator);
            offset = offset.Replace(".", _culture.NumberFormat.NumberDecimalSeparator);
            GuiUtils.SetText(textBoxProbeOffset, offset);
        }

        private void DisableAllControls()
        {
            GuiUtils.DisableControl(buttonProbeAutozeroBbStart);
            GuiUtils.DisableControl(buttonProbeOffsetRead);
            GuiUtils.DisableControl(buttonProbeOffsetMeasure);
            GuiUtils.SetText(textBoxProbeOffset, string.Empty);
        }

        private void probe_OnDataUpdated(object sender)
        {
            SetUi();
        }
    }
}
