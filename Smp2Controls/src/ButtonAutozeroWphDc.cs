/*
 * A Windows Forms button that shows the DC autozero offset status of a connected probe and starts
 * an autozero when clicked. Each status read runs on its own new thread. A read is requested at
 * construction, on connection changes, on probe data updates, after a failed start, and from a
 * delayed retry that each successful-path read schedules, so polling continues while the probe
 * qualifies. Each read stores its result in zero_status and _zero_status_valid, then SetUi turns
 * these into the button's visibility, colour and enabled state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using static ProbeSpecs.Probes;
using static ProbeSpecs.WP15;
using Smp;
using Utils;

namespace Smp2Controls
{
    public class ButtonAutozeroWphDc : System.Windows.Forms.Button
    {
        /// <summary>
        /// Raised through SafeInvoke only when zero_status changes value, on whichever thread set
        /// it: a status thread or the click handler.
        /// </summary>
        public event Action<OffsetStatus> OnNewOffsetStatus;
        
        public OffsetStatus zero_status
        {
            get { return _zero_status; }
            // Writing the current value again raises nothing; since the field starts at Error, the
            // first NotValid or other read counts as a change.
            protected set
            {
                if (value != this._zero_status)
                {
                    _zero_status = value;
                    OnNewOffsetStatus.SafeInvoke(_zero_status);
                }
            }
        }
        private OffsetStatus _zero_status = OffsetStatus.Error;

        private SMP2 _smp;

        /// <summary>
        /// True only when the last OffsetStatusGet returned true; SetUi and the click handler
        /// disregard zero_status while this is false.
        /// </summary>
        private bool _zero_status_valid;

        /// <summary>
        /// Set from Dispose and the finalizer; after that no further status threads are started, which
        /// ends the retry chain.
        /// </summary>
        private bool _closing;

        /// <summary>
        /// A status thread that finds this set returns at once without reading or updating
        /// anything.
        /// </summary>
        private bool _getting_status;

        /// <summary>
        /// Design Time constructor
        /// </summary>
        internal ButtonAutozeroWphDc()
        {
        }
        /// <summary>
        /// Run Time Constructor
        /// </summary>
        /// <param name="smp"></param>
        public ButtonAutozeroWphDc(SMP2 smp)
        {
            // Handlers read _smp, so it is assigned before they are hooked; the GetZeroStatus call
            // at the end starts the first read.
            InitializeComponent();
            _smp = smp;
            _smp.comms.OnConnectionStateChanged += comms_OnConnectionStateChanged;
            _smp.probe.OnDataUpdated += probe_OnDataUpdated;
            _smp.probe.OnNewMeasurementStatus += probe_OnNewMeasurementStatus;

            this.Click += ButtonWphDcZero_Click;

            GetZeroStatus();
        }
        ~ButtonAutozeroWphDc()
        {
            _closing = true;
        }

        /// <summary>
        /// read the physical status
        /// </summary>
        private void GetZeroStatus()
        {
            if(_closing == false)
            {
                // A new thread per request keeps the up to 2000 ms query off the caller, which may
                // be the UI thread or an event source.
                System.Threading.Thread t = new System.Threading.Thread(() => { GetZeroStatusThread(); });
                t.Start();
            }
        }
        private void GetZeroStatusThread()
        {
            if (_getting_status == false)
            {
                _getting_status = true;
                OffsetStatus status = OffsetStatus.NotValid;
                bool status_valid = false;
                // For any other probe, or when disconnected, status stays NotValid and invalid and
                // no retry is scheduled, so polling stops until a connection or data event
                // requests again.
                if (_smp.comms.is_connected && _smp.probe.info_is_valid && _smp.probe.definition.p_type == ProbeType.SCD_WPH_DC_POL)
                {
                    // The query waits up to 2000 ms and the next read follows 2000 ms later, so a
                    // qualifying probe is polled about every 2 to 4 seconds.
                    status_valid = _smp.probe.OffsetStatusGet(out status, 2000);
                    // the probe may stay busy for some time, so wait a while and ask for status again.
                    TimerUtils.RunDelayedFunction(OnRetryGetZeroStatus, 2000);
                }
                zero_status = status;
                _zero_status_valid = status_valid;
                // Released before SetUi, which waits for the UI thread: a status request made
                // meanwhile (probe info arriving) is then not skipped.
                _getting_status = false;
                SetUi();
            }
        }
        private void OnRetryGetZeroStatus(object sender, System.Timers.ElapsedEventArgs e)
        {
            GetZeroStatus();
        }

        #region UI stuff
        private void SetUi()
        {
            // Default: hidden; a shown button with an invalid read stays gray and enabled.
            bool visible = false;
            bool enabled = true;
            Color back_color = Color.Gray;
            if (_smp.comms.is_connected && _smp.probe.info_is_valid && _smp.probe.definition.p_type == ProbeType.SCD_WPH_DC_POL)
            {
                visible = true;
                if (_zero_status_valid)
                {
                    // Busy is orange and disabled, NotValid gray and disabled, Valid light green,
                    // Warning and Unknown light yellow, and anything else, including Error, indian
                    // red.
                    switch (zero_status)
                    {
                        case OffsetStatus.Busy:
                            enabled = false;
                            back_color = Color.Orange;
                            break;
                        case OffsetStatus.NotValid:
                            enabled = false;
                            break;
                        case OffsetStatus.Valid:
                            back_color = Color.LightGreen;
                            break;
                        case OffsetStatus.Warning:
                        case OffsetStatus.Unknown:
                            back_color = Color.LightYellow;
                            break;
                        default:
                            back_color = Color.IndianRed;
                            break;
                    }
                }

            }
            // Called from status threads too, which is why the GuiUtils helpers are used; colour
            // and enabled state are left untouched while hidden.
            GuiUtils.SetControlVisibility(this, visible);
            if (visible == true)
            {
                GuiUtils.SetControlBackcolor(this, back_color);
                GuiUtils.SetControlEnabledState(this, enabled);
            }
        }
        private void probe_OnNewMeasurementStatus(Smp2Commands.ReplyMeasureStatus obj)
        {
            // Redraws from the stored status only; no new read is started.
            SetUi();
        }
        private void probe_OnDataUpdated(object obj)
        {
            GetZeroStatus();
        }
        private void comms_OnConnectionStateChanged(object sender, ConnectionEventArgs e)
        {
            GetZeroStatus();
        }
        private void ButtonWphDcZero_Click(object sender, EventArgs e)
        {
            // Mirrors SetUi's disabled states and also rejects an invalid read, so a gray enabled
            // button does nothing when clicked.
            if(this.Visible && this.Enabled && _zero_status_valid && zero_status!= OffsetStatus.Busy && zero_status!= OffsetStatus.NotValid)
            {
                // Set before starting so a repeated click is rejected and listeners see Busy at
                // once.
                zero_status = OffsetStatus.Busy;
                if (_smp.probe.AutozeroWphDcStart() == true)
                {
                    // started ok, redo visibility sets
                    SetUi();
                }
                else
                {
                    // failed to start 
                    GetZeroStatus();
                }
            }
        }
        #endregion UI stuff


        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && _smp != null)
            {
                // With _closing set, a retry timer already pending finds GetZeroStatus refusing to
                // start a thread, which ends polling.
                _closing = true;
                _smp.comms.OnConnectionStateChanged -= comms_OnConnectionStateChanged;
                _smp.probe.OnDataUpdated -= probe_OnDataUpdated;
                _smp.probe.OnNewMeasurementStatus -= probe_OnNewMeasurementStatus;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ButtonAutozeroWphDc
            // 
            this.Text = "Zero";
            this.ResumeLayout(false);
        }        
    }
}
