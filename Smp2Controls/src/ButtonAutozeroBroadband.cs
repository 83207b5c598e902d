/*
 * Shows the state of an SMP2 probe's broadband autozero as the button's colour and enabled state,
 * and starts an autozero when clicked. After SetDevice, connection, system and probe events and
 * clicks lead to GetAutozeroStatus, which runs the device query on its own thread and feeds the
 * result through zero_status into SetUi. While the device reports IN_PROGRESS or PAUSED, each
 * query schedules the next one, so polling continues until the autozero ends. zero_status,
 * _getting_status and _closing are shared between the UI thread, the event handlers and these
 * worker threads.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Utils;
using ProbeSpecs;
using Smp;
using GuiControls;

namespace Smp2Controls
{
    public partial class ButtonAutozeroBroadband : Button
    {
        /// <summary>
        /// Null until SetDevice runs, so the parameterless constructor alone leaves a button whose
        /// handlers are not yet attached.
        /// </summary>
        private SMP2 _smp;
        private AutozeroStatus _zero_status = AutozeroStatus.UNDEFINED;
        /// <summary>
        /// A value equal to the current one is ignored, so OnAutozeroStatusUpdated fires once per
        /// real change, e.g. repeated NOT_AVAILABLE results raise it only the first time.
        /// </summary>
        protected AutozeroStatus zero_status
        {
            set
            {
                if (_zero_status != value)
                {
                    _zero_status = value;
                    OnAutozeroStatusUpdated.SafeInvoke(_zero_status);
                }
            }
            get { return _zero_status; }
        }

        /// <summary>
        /// Set by the finalizer and the Disposed handler; GetAutozeroStatus reads it so that no new
        /// query threads start once the control is going away.
        /// </summary>
        private bool _closing = false;

        // True when a get status task is already ongoing.
        private bool _getting_status = false;

        public event Action<AutozeroStatus> OnAutozeroStatusUpdated;

        public ButtonAutozeroBroadband()
        {
            // Required to use the visual designer.
            InitializeComponent();
        }
        public ButtonAutozeroBroadband(SMP2 smp)
            : this()
        {
            SetDevice(smp);
        }

        ~ButtonAutozeroBroadband()
        {
            _closing = true;
        }

        /// <summary>
        /// Subscribes to the device events and to the button's own Click and Disposed, then paints
        /// the initial UNDEFINED state and starts the first status query.
        /// </summary>
        public void SetDevice(SMP2 smp)
        {
            _smp = smp;
            _smp.comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(comms_OnConnectionStateChanged);
            _smp.system.OnDataUpdated += new Action<object>(system_OnDataUpdated);
            _smp.probe.OnDataUpdated += new Action<object>(probe_OnDataUpdated);
            Click += new EventHandler(ButtonAutozeroBB_Click);
            Disposed += new EventHandler(ButtonAutozeroBroadband_Disposed);

            SetUi();
            GetAutozeroStatus();
        }

        /// <summary>
        /// _closing is set first so pending retries stop starting threads, then the device handlers
        /// are detached so the device no longer calls into this control.
        /// </summary>
        private void ButtonAutozeroBroadband_Disposed(object sender, EventArgs e)
        {
            _closing = true;
            _smp.comms.OnConnectionStateChanged -= comms_OnConnectionStateChanged;
            _smp.system.OnDataUpdated -= system_OnDataUpdated;
            _smp.probe.OnDataUpdated -= probe_OnDataUpdated;
        }

        /// <summary>
        /// Each call starts a separate thread; overlapping calls are filtered inside the thread by
        /// _getting_status.
        /// </summary>
        private void GetAutozeroStatus()
        {
            // We seem to need to start all connection functions from their own thread.
            if (!_closing)
            {
                Thread t = new Thread(() => { GetAutozeroStatusThread(); });
                t.Start();
            }
        }

        /// <summary>
        /// The first matching case wins: no connection or invalid info gives UNDEFINED, old
        /// firmware or a probe without the feature gives NOT_AVAILABLE, a failed query within 2000
        /// ms gives NOT_AVAILABLE, and otherwise the device's own status is used.
        /// </summary>
        private void GetAutozeroStatusThread()
        {
            if (!_getting_status)
            {
                _getting_status = true;

                AutozeroStatus status = AutozeroStatus.UNDEFINED;
                if (!_smp.comms.is_connected || !_smp.system.info_is_valid || !_smp.probe.info_is_valid)
                {
                    // CleanStatusData already publishes UNDEFINED and clears _getting_status;
                    // status stays UNDEFINED, so the later assignment changes nothing.
                    CleanStatusData();
                }
                else if (_smp.system.fw_version < Smp2Specs.FEATURE_BROADBAND_AUTOZERO ||
                    ProbeFeatures.hasFeatureAutozero(_smp.probe.definition.p_type, _smp.probe.definition.p_version, _smp.probe.definition.p_class) == false)
                {
                    status = AutozeroStatus.NOT_AVAILABLE;
                }
                else if (_smp.probe.OffsetAutozeroBBStatusGet(out status, 2000) == false)
                {
                    status = AutozeroStatus.NOT_AVAILABLE;
                }
                else if (status == AutozeroStatus.IN_PROGRESS || status == AutozeroStatus.PAUSED)
                {
                    // Once every second is polite.
                    TimerUtils.RunDelayedFunction(OnRetryGetAutozeroStatus, 1000);
                }
                // In the retry case the device status is still stored, so the button stays yellow
                // or light yellow while polling goes on.
                zero_status = status;
                SetUi();

                // Cleared only at the end, so a query that arrives meanwhile is skipped rather
                // than run in parallel.
                _getting_status = false;
            }
        }

        /// <summary>
        /// Goes through GetAutozeroStatus so the retry gets its own thread and respects _closing.
        /// </summary>
        private void OnRetryGetAutozeroStatus(object sender, System.Timers.ElapsedEventArgs e)
        {
            GetAutozeroStatus();
        }

        /// <summary>
        /// Only SUCCESS (light green), FAIL (orange red) and OFF (light gray) enable the button;
        /// IN_PROGRESS (yellow) and PAUSED (light yellow) keep it disabled, so a running autozero
        /// cannot be restarted.
        /// </summary>
        private void SetUi()
        {
            bool enabled = false;
            Color backcol = Color.LightGray;
            switch (zero_status)
            {
                case AutozeroStatus.UNDEFINED:
                    break;

                case AutozeroStatus.IN_PROGRESS:
                    backcol = Color.Yellow;
                    break;
                case AutozeroStatus.PAUSED:
                    backcol = Color.LightYellow;
                    break;
                case AutozeroStatus.SUCCESS:
                    enabled = true;
                    backcol = Color.LightGreen;
                    break;
                case AutozeroStatus.FAIL:
                    enabled = true;
                    backcol = Color.OrangeRed;
                    break;

                case AutozeroStatus.OFF:
                    enabled = true;
                    break;
                case AutozeroStatus.NOT_AVAILABLE:
                    break;
            }

            // The control is shown in every state; only colour and enabled state vary.
            GuiUtils.ShowControl(this);
            GuiUtils.SetControlBackcolor(this, backcol);
            GuiUtils.SetControlEnabledState(this, enabled);
        }

        /// <summary>
        /// Used whenever connection, system info or probe info is lost, leaving the button gray and
        /// disabled until a new query succeeds.
        /// </summary>
        private void CleanStatusData()
        {
            zero_status = AutozeroStatus.UNDEFINED;
            _getting_status = false;
            SetUi();
        }

        private void comms_OnConnectionStateChanged(object sender, ConnectionEventArgs e)
        {
            if (e.conn_status == ConnectionEventArgs.Status.DISCONNECTED)
            {
                // Disable the UI.
                CleanStatusData();
            }
        }

        /// <summary>
        /// Every valid system update triggers a fresh query, for example after a new device is
        /// attached.
        /// </summary>
        private void system_OnDataUpdated(object obj)
        {
            if (_smp.system.info_is_valid == false)
            {
                CleanStatusData();
            }
            else
            {
                GetAutozeroStatus();
            }
        }

        /// <summary>
        /// Once a status is known, routine probe updates start no more queries; only the UNDEFINED
        /// state asks again.
        /// </summary>
        private void probe_OnDataUpdated(object obj)
        {
            // Probe type etc. are needed to verify if the autozero feature is available.
            if (_smp.probe.info_is_valid == false)
            {
                CleanStatusData();
            }
            else
            {
                // Only act here when there is no status yet.
                if (zero_status == AutozeroStatus.UNDEFINED)
                {
                    GetAutozeroStatus();
                }
            }
        }

        /// <summary>
        /// PAUSED is set before the start command, so a second click is ignored until a query
        /// replaces it. If the start fails, FAIL is shown and BackgroundColorTemporaryChanger is
        /// given IndianRed and 3000.
        /// </summary>
        private void ButtonAutozeroBB_Click(object sender, EventArgs e)
        {
            // Clickable when visible and not currently autozeroing.
            if (Visible &&
                zero_status != AutozeroStatus.PAUSED && zero_status != AutozeroStatus.IN_PROGRESS)
            {
                zero_status = AutozeroStatus.PAUSED;

                if (_smp.probe.OffsetAutozeroBBStart())
                {
                    GetAutozeroStatus();
                }
                else
                {
                    zero_status = AutozeroStatus.FAIL;
                    SetUi();
                    new BackgroundColorTemporaryChanger(this, Color.IndianRed, 3000);
                }
            }
        }
    }
}
