using System;
using System.Windows.Forms;
using ProbeSpecs;
using Smp;
using Utils;

namespace Smp2Controls
{
    /// <summary>
    /// Shows and selects which input the probe connects to its sensor
    /// </summary>
    public partial class ControlProbeInput : UserControl
    {
        private Smp.SMP2 _smp;

        /// <summary>
        /// Raised after the user selected an input and the probe accepted it.
        /// </summary>
        public event Action<Probes.SensorState> OnSensorInputChanged;

        public ControlProbeInput()
        {
            InitializeComponent();
            // With no device yet, this disables the choice and clears it.
            SetUi();
        }
        public ControlProbeInput(Smp.SMP2 smp)
            : this()
        {
            SetDevice(smp);
        }

        public void SetDevice(Smp.SMP2 smp)
        {
            // Detach from the previous device first, so only the current device's updates refresh
            // the choice.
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
            // The input is only known after it was set; UNDEFINED or INVALID checks neither button.
            bool usable = _smp != null && _smp.comms.is_connected && _smp.probe.info_is_valid;
            Probes.SensorState state = usable ? _smp.probe.sensor_input : Probes.SensorState.UNDEFINED;
            radioButtonConnected.Checked = state == Probes.SensorState.CONNECTED;
            radioButtonNotConnected.Checked = state == Probes.SensorState.NOT_CONNECTED;
            groupBoxSensorInput.Enabled = usable;
        }

        private void radioButtonInput_Click(object sender, EventArgs e)
        {
            Probes.SensorState state = sender == radioButtonConnected ? Probes.SensorState.CONNECTED : Probes.SensorState.NOT_CONNECTED;
            DebugUtils.Trace("ControlProbeInput - Sensor input requested: " + state.ToString());
            if (_smp != null && _smp.probe.SensorInputSet(state))
            {
                OnSensorInputChanged.SafeInvoke(state);
            }
            else
            {
                // Refused or no reply: show the input the probe last reported.
                SetUi();
            }
        }

        /// <summary>
        /// Raised when the probe reports new data, possibly on a worker thread.
        /// </summary>
        private void probe_OnDataUpdated(object sender)
        {
            GuiUtils.CallMethodThatUpdatesControlUI(this, SetUi);
        }
    }
}
