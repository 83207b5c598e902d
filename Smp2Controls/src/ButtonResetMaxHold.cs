/*
 * Resets the probe's max/min statistics, and is visible only while the running measurement uses
 * max/min data without FFT averaging. Each measurement status reply recomputes visibility; a valid
 * system update requests a new status and a disconnect hides the button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Utils;
using ProbeSpecs;
using Smp;
using Smp2Commands;

namespace Smp2Controls
{
    public partial class ButtonResetMaxHold : Button
    {
        private SMP2 _smp;
        /// <summary>
        /// Applied on every SetUi call, so a change takes effect with the next status reply.
        /// </summary>
        public Color color { get { return _color; } set { _color = value; } }
        private Color _color = SystemColors.Control;

        /// <summary>
        /// Sets no device and subscribes to nothing, so this instance never reacts to device
        /// events.
        /// </summary>
        internal ButtonResetMaxHold()
        {
            // Required to use visual designer.
        }
        public ButtonResetMaxHold(SMP2 smp)
        {
            InitializeComponent();

            _smp = smp;
            _smp.comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(comms_OnConnectionStateChanged);
            _smp.probe.OnNewMeasurementStatus += new Action<ReplyMeasureStatus>(probe_OnNewMeasurementStatus);
            _smp.system.OnDataUpdated += new Action<object>(system_OnDataUpdated);
            Click += new EventHandler(Button_Click);
            Disposed += new EventHandler(ButtonResetMaxHold_Disposed);

            // Start firing off commands.
            _smp.probe.GetMeasurementStatus(null, 5000);
        }

        ~ButtonResetMaxHold() { }

        private void ButtonResetMaxHold_Disposed(object sender, EventArgs e)
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method.
            _smp.comms.OnConnectionStateChanged -= new EventHandler<ConnectionEventArgs>(comms_OnConnectionStateChanged);
            _smp.probe.OnNewMeasurementStatus -= new Action<ReplyMeasureStatus>(probe_OnNewMeasurementStatus);
            _smp.system.OnDataUpdated -= new Action<object>(system_OnDataUpdated);
        }

        /// <summary>
        /// Visible only if every condition holds: status present, connected, valid system info,
        /// firmware at least FEATURE_RESET_UI, sample engine running, MAX_MIN data and FFT
        /// averaging off; a null status always hides the button.
        /// </summary>
        private void SetUi(ReplyMeasureStatus measurement_status)
        {
            bool vis = false;
            if (measurement_status != null &&
                _smp.comms.is_connected &&
                _smp.system.info_is_valid &&
                _smp.system.fw_version >= Smp2Specs.FEATURE_RESET_UI &&
                measurement_status.sample_engine_running &&
                measurement_status.data_type == Probes.DataType.MAX_MIN &&
                measurement_status.FFTavg == WP10_common.FFTAvg.AVERAGE_OFF)
            {
                vis = true;
            }
            GuiUtils.SetControlVisibility(this, vis);
            GuiUtils.SetControlBackcolor(this, _color);
        }

        private void probe_OnNewMeasurementStatus(ReplyMeasureStatus measurement_status) { SetUi(measurement_status); }
        /// <summary>
        /// Invalid system info is ignored here; hiding the button on loss of connection is left to
        /// the disconnect handler.
        /// </summary>
        private void system_OnDataUpdated(object obj)
        {
            if (_smp.system.info_is_valid)
            {
                // When a new device is connected update the measurement status info which we need.
                _smp.probe.GetMeasurementStatus(null, 5000);
            }
        }
        private void comms_OnConnectionStateChanged(object sender, ConnectionEventArgs e)
        {
            if (e.conn_status == ConnectionEventArgs.Status.DISCONNECTED)
            {
                // Disable the UI.
                SetUi(null);
            }
        }

        /// <summary>
        /// Sends the reset only while the button is enabled.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            if (Enabled)
            {
                _smp.probe.ResetMaxMin();
            }
        }
    }
}
