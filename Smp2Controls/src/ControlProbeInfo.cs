/*
 * Displays identification details of the probe attached to an SMP2 device. SetDevice subscribes to
 * the probe's OnDataUpdated event, and each update rebuilds the label texts through SetUi.
 * Placeholder texts are shown when no device is set or the probe info is not valid.
 */
using System.Text;
using System.Windows.Forms;
using Smp;
using Utils;

namespace Smp2Controls
{
    /// <summary>
    /// Shows the identification of the connected probe
    /// </summary>
    public partial class ControlProbeInfo : UserControl
    {
        /// <summary>
        /// Device whose probe is displayed; null until SetDevice is called.
        /// </summary>
        private Smp.SMP2 _smp;

        public ControlProbeInfo()
        {
            InitializeComponent();
        }
        public ControlProbeInfo(Smp.SMP2 smp)
            : this()
        {
            SetDevice(smp);
        }

        public void SetDevice(Smp.SMP2 smp)
        {
            // Detaches the handler from any previously set device, so only the current device's
            // updates refresh this control.
            if (_smp != null)
            {
                _smp.probe.OnDataUpdated -= probe_OnDataUpdated;
            }
            _smp = smp;
            _smp.probe.OnDataUpdated += probe_OnDataUpdated;
            SetUi();
        }

        private void SetUi()
        {
            // Placeholders shown while no valid probe info is available.
            string description_for_gui = "[No probe detected]";
            string tag_for_gui = "-";
            string version_for_gui = "-";
            string class_for_gui = "-";

            if (_smp != null && _smp.probe.info_is_valid)
            {
                StringBuilder sb = new StringBuilder();
                // The name and the ": " separator are prepended only when a commercial name
                // exists; otherwise the description is the frequency text alone.
                if (!string.IsNullOrEmpty(_smp.probe.definition.commercial_name))
                {
                    sb.Append(_smp.probe.definition.commercial_name);
                    sb.Append(": ");
                }
                sb.Append(ProbeSpecs.Probes.GetFrequencyDescription(_smp.probe.serial, _smp.probe.definition.p_version, _smp.probe.definition.p_class));
                description_for_gui = sb.ToString(); 
                tag_for_gui = _smp.probe.serial;
                version_for_gui = _smp.probe.definition.p_version.ToString();
                class_for_gui = _smp.probe.definition.p_class.value_uint.ToString();
            }
            GuiUtils.SetText(labelProbeDescription, description_for_gui);
            GuiUtils.SetText(labelSerialValue, tag_for_gui);
            GuiUtils.SetText(labelVersionValue, version_for_gui);
            GuiUtils.SetText(labelClassValue, class_for_gui);
        }

        private void probe_OnDataUpdated(object sender)
        {
            SetUi();
        }
    }
}
