/*
 * Caches and changes the state of a probe connected through an SMP2 link: each request is sent as
 * a DeviceOperation, either blocking (the reply is read inline) or non-blocking (a completion
 * handler stores the reply and raises the data-updated event). Probe information is fetched by
 * UpdateInfo on construction, on connect, on every system data update and on each timer tick. Its
 * handler first discards all cached data, then rebuilds serial, definition, limits and gain modes,
 * using the firmware version to choose between values the probe reports and values derived from
 * the serial. Calibration data is gathered on a separate thread that chains several blocking
 * reads. In-flight counters keep at most one FFT request and one measurement status request
 * outstanding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Smp2Commands;
using Utils;

using Physics;
using ProbeSpecs;
using static ProbeSpecs.Probes;

namespace Smp
{
    /// <summary>
    /// Manages SMP2 probe properties and communications
    /// </summary>
    public class Probe : SmpComponent
    {
        /// <summary>
        /// Used as seconds and multiplied by 1000 for the timer, so info is re-read every 121000 ms
        /// while auto update is on and the link is connected.
        /// </summary>
        protected const int PROBE_POLL_INTERVAL_SECS = 121;

        /// <summary>
        /// Replaced as a whole on each info reply and on disconnect, so callers holding an old
        /// reference keep the old definition.
        /// </summary>
        ProbeDefinition _probe_definition = new ProbeDefinition();
        public string serial { get { return _serial; } }
        /// <summary>
        /// Recomputed on every read from the cached serial, so it turns false once the serial is
        /// cleared by DiscardAllProbeData.
        /// </summary>
        public bool serial_is_valid { get { return Probes.serialIsValid(serial); } }
        public ProbeDefinition definition { get { return _probe_definition; } }
        public string date { get { return _date; } }
        public string offset { get { return _offset; } }
        public ProbeAdjustment adjustment { get { return _adjustment; } }
        public bool info_is_valid { get { return _info_is_valid; } }
        public ProbeGain gain { get { return _probe_gain; } }
        public List<Probes.GainMode> accepted_gain_modes { get { return _accepted_gain_modes; } }
        public int sensitivity_count { get { return _sensitivity_count; } }
        public int sensitivity { get { return _sensitivity; } }
        public List<Probes.SensitivityMode> sensitivity_accepted_modes { get { return _sensitivity_accepted_modes; } }
        public Probes.SensitivityMode sensitivity_mode { get { return _sensitivity_mode; } }
        public List<Probes.Span> spans_available { get { return _spans; } }
        /// <summary>
        /// Derived on each read from the current definition, so it follows any version or class
        /// change written through WriteVersion or WriteClass.
        /// </summary>
        public string adjustment_string_default { get { return Probes.getProbeDefaultAdjustmentString(_probe_definition); } }
        /// <summary>
        /// TRUE only when more than one gain mode is accepted, e.g. [FIXED, AUTO] gives TRUE, while
        /// a single mode or an empty list gives FALSE; UNDEFINED is never returned.
        /// </summary>
        public DataUtils.TriStateBool has_gain { get { DataUtils.TriStateBool has = DataUtils.TriStateBool.UNDEFINED; if (_accepted_gain_modes.Count > 1) { has = DataUtils.TriStateBool.TRUE; } else { has = DataUtils.TriStateBool.FALSE; } return has; } }
        public List<Limit.Id> limits { get { return _limits; } }
        /// <summary>
        /// TRUE only with more than one limit id, e.g. [LOW, HIGH] gives TRUE, but a list holding
        /// only NONE gives FALSE.
        /// </summary>
        public DataUtils.TriStateBool has_limits { get { DataUtils.TriStateBool has = DataUtils.TriStateBool.UNDEFINED; if (_limits.Count > 1) { has = DataUtils.TriStateBool.TRUE; } else { has = DataUtils.TriStateBool.FALSE; } return has; } }
        /// <summary>
        /// Independent of has_limits: [NONE] alone gives TRUE here and FALSE there.
        /// </summary>
        public DataUtils.TriStateBool has_limit_none { get { DataUtils.TriStateBool has = DataUtils.TriStateBool.UNDEFINED; if (_limits.Contains(Limit.Id.NONE)) { has = DataUtils.TriStateBool.TRUE; } else { has = DataUtils.TriStateBool.FALSE; } return has; } }
        public ProbeCorrection correction { get { return _correction; } }
        public bool has_autozero { get { return _has_autozero; } }
        public Probes.SensorState sensor_input { get { return _sensor_input; } }

        /// <summary>
        /// Starts true, so the poll timer is enabled by the first info reply that arrives while
        /// connected, unless DisableDataAutoUpdate is called first.
        /// </summary>
        protected bool _auto_update_data = true;
        protected string _date = string.Empty;
        protected string _offset = string.Empty;
        protected string _serial = string.Empty;
        protected Battery _battery;
        protected Sys _sys;
        protected ProbeCorrection _correction;
        protected bool _info_is_valid = false;
        protected List<Probes.Span> _spans;

        /// <summary>
        /// An empty adjustment list marks 'no adjustment known'; failed writes and discards reset
        /// to this same empty form.
        /// </summary>
        protected ProbeAdjustment _adjustment = new ProbeAdjustment(new List<double>());
        protected List<Limit.Id> _limits = new List<Limit.Id>();

        /// <summary>
        /// Sensitivity fields are filled only by a successful GetGainDataBlocking, and
        /// DiscardAllProbeData does not reset them.
        /// </summary>
        public int _sensitivity_count = 1;
        /// <remarks>
        /// Should be declared as uint32 on the firmware to save some bytes, but not vital
        /// </remarks>
        public int _sensitivity = 0;
        public List<Probes.SensitivityMode> _sensitivity_accepted_modes = new List<Probes.SensitivityMode>();
        public Probes.SensitivityMode _sensitivity_mode = Probes.SensitivityMode.DEFAULT;
        /// <summary>
        /// UNDEFINED whenever the input selection is unknown: after disconnect, while an offset
        /// measurement or a BB autozero is running, and before any SensorInputSet reply.
        /// </summary>
        protected Probes.SensorState _sensor_input = Probes.SensorState.UNDEFINED;
        protected ProbeGain _probe_gain = new ProbeGain();
        protected List<Probes.GainMode> _accepted_gain_modes = new List<Probes.GainMode>();

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so UpdateInfo and its
        /// handler can run alongside caller threads.
        /// </summary>
        protected System.Timers.Timer _data_updater_timer;
        /// <summary>
        /// Raised from op_MeasureStatusComplete only when a typed, non-error status reply arrives.
        /// </summary>
        public event Action<ReplyMeasureStatus> OnNewMeasurementStatus;

        internal Probe(Communications comms, Sys system, Battery battery) : base(comms)
        {
            // _sys and _correction must be set before UpdateInfo below, because its completion
            // handler reads _sys.fw_version and calls _correction.ReloadNonBlocking.
            _sys = system;
            _battery = battery;
            _correction = new ProbeCorrection(this, comms);
            _data_updater_timer = new System.Timers.Timer(PROBE_POLL_INTERVAL_SECS * 1000);
            _data_updater_timer.Elapsed += _data_updater_timer_Elapsed;
            // AutoReset keeps the timer firing every interval; it stays disabled until an info
            // reply arrives while connected with auto update on.
            _data_updater_timer.AutoReset = true;
            _data_updater_timer.Enabled = false;

            // Non-blocking, so the constructor returns before probe data is known; info_is_valid
            // stays false until the reply is handled.
            UpdateInfo();
            
            _comms.OnConnectionStateChanged += Probe_ConnectionStateChanged;
            _correction.OnDataUpdated += _correction_OnDataUpdated;
            // Any system data update triggers a fresh info read, since several decisions in the
            // info handler depend on the firmware version.
            _sys.OnDataUpdated += Sys_Updated;
        }
        ~Probe()
        {
            _comms.OnConnectionStateChanged -= Probe_ConnectionStateChanged;
        }
        /// <summary>
        /// Returns true only when a typed gain reply is received. On failure the gain is reset to a
        /// default ProbeGain, while sensitivity values and accepted gain modes keep their previous
        /// contents.
        /// </summary>
        public bool GetGainDataBlocking()
        {
            DeviceOperationEventArgs result;
            DeviceOperation op = new DeviceOperation(new CommandGetGain(), _comms);
            bool has_new_value = false;

            result = op.RunBlocking();
            if (result.is_success && result.answer.GetTypedResult(out ReplyGetGain gain))
            {
                _probe_gain = new ProbeGain(gain.gain, gain.gain_count, gain.gain_mode);
                // On older firmware the reply carries no gain list, so the list built from serial
                // features in the info handler is kept.
                if (_sys.fw_version >= Smp2Specs.FW_VERSION_PROBES_REPORT_GAINS)
                {
                    // Update gains only if this information exists in reply object
                    _accepted_gain_modes = gain.gain_accepted_modes;
                }

                // Update sensitivity
                _sensitivity_count = gain.sensitivity_count;
                _sensitivity = gain.sensitivity;
                _sensitivity_accepted_modes = gain.sensitivity_accepted_modes;
                _sensitivity_mode = gain.sensitivity_mode;
                has_new_value = true;
            }
            else
            {
                _probe_gain = new ProbeGain();
            }
            return has_new_value;
        }
        /// <summary>
        /// Write voltage gain
        /// </summary>
        /// <param name="mode">Gain mode to set</param>
        /// <param name="gain_value">When setting fixed gain mode, this value is used</param>
        /// <param name="on_complete_user_delegate"></param>
        /// <param name="timeout_msec"></param>
        public void SetGain(Probes.GainMode mode, int gain_value = 0, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            // Skips redundant writes: with FIXED mode at level 3, asking FIXED 3 sends nothing and
            // FIXED 5 sends; with AUTO already active, gain_value is ignored and nothing is sent.
            // A skipped call never invokes on_complete_user_delegate.
            if (mode != _probe_gain.mode || ((mode == Probes.GainMode.FIXED) && (gain_value != _probe_gain.level)))
            {
                // The completion handler replaces the cached gain with the one echoed by the
                // probe, or with a default ProbeGain on failure.
                RunOperationNonBlocking(new CommandSetGain(mode, gain_value, timeout_msec), new EventHandler<DeviceOperationEventArgs>(op_OnSetGainOpComplete), on_complete_user_delegate);
            }
        }
        /// <summary>
        /// Writes the limit ID to the probe, non blocking. Only one bit is actually used.
        /// </summary>
        /// <param name="limit"></param>
        /// <param name="on_complete_user_delegate"></param>
        /// <param name="timeout_msec"></param>
        public void SetLimit(Limit.Id limit, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            // The last argument is true when the firmware is older than
            // FEATURE_SET_LIMIT_AVAILABLE. No completion handler is attached, so the cached limits
            // list is not changed by this write.
            RunOperationNonBlocking(new CommandSetLimit(limit, timeout_msec, _sys.fw_version < Smp2Specs.FEATURE_SET_LIMIT_AVAILABLE), null, on_complete_user_delegate);
        }
        /// <summary>
        /// Writes the limit ID to the probe and waits for a response. Only one bit is actually used.
        /// </summary>
        /// <param name="limit"></param>
        /// <param name="on_complete_user_delegate"></param>
        /// <param name="timeout_msec"></param>
        public void SetLimitBlocking(Limit.Id limit, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            // Same command as SetLimit, but the caller's thread waits for the reply before the
            // delegate is called.
            RunOperationBlocking(new CommandSetLimit(limit, timeout_msec, _sys.fw_version < Smp2Specs.FEATURE_SET_LIMIT_AVAILABLE), null, on_complete_user_delegate);
        }
        public void SetField(EmData.Field field, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            // No internal handler: nothing cached here is changed by a field write; only the
            // caller's delegate sees the reply.
            RunOperationNonBlocking(new CommandSetField(field, timeout_msec), null, on_complete_user_delegate);
        }
        public void SetStaticVariableFiltering(EmData.Filtering filter, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            RunOperationNonBlocking(new CommandFilteringSet(filter, timeout_msec), null, on_complete_user_delegate);
        }
        public void SetExp400kFFTAvg(WP10_common.FFTAvg avg, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            RunOperationNonBlocking(new CommandExp400kSetFFTAvg(avg, timeout_msec), null, on_complete_user_delegate);
        }
        /// <summary>
        /// Sets the data type
        /// </summary>
        /// <param name="type">Type of data. Do not use LIVE nor V_STAT as they are handled as special cases.</param>
        /// <param name="on_complete_user_delegate"></param>
        /// <param name="timeout_msec"></param>
        public void SetDataType(Probes.DataType type, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            RunOperationNonBlocking(new CommandSetDataType(type, timeout_msec), null, on_complete_user_delegate);
        }
        /// <summary>
        /// Sets the data type blocking
        /// </summary>
        /// <param name="type">Type of data. Do not use LIVE nor V_STAT as they are handled as special cases.</param>
        /// <param name="on_complete_user_delegate"></param>
        /// <param name="timeout_msec"></param>
        public void SetDataTypeBlocking(Probes.DataType type, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 2000)
        {
            RunOperationBlocking(new CommandSetDataType(type, timeout_msec), null, on_complete_user_delegate);
        }
        /// <summary>
        /// Result is only delivered to the given delegate; nothing is cached by this class.
        /// </summary>
        public void GetSampleTime(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate, int timeout_msec = 1500)
        {
            RunOperationNonBlocking(new CommandProbeSampleGet(timeout_msec), null, on_complete_user_delegate);
        }
        public void GetCalibDataNonBlocking(Action<ProbeCalibData> on_complete, int timeout_msec = 2000)
        {
            // IsBackground is false, so the process cannot exit until the calibration read
            // finishes or times out.
            new Thread(() => GetCalibInfo_Thread(on_complete, timeout_msec)) { IsBackground = false }.Start();
        }
        /// <summary>
        /// Runs on its own thread and issues blocking reads one after another. If a read is already
        /// in progress the call returns at once and on_complete is not invoked for it.
        /// </summary>
        private void GetCalibInfo_Thread(Action<ProbeCalibData> on_complete, int timeout_msec = 2000)
        {
            if (!_getting_calib_info)
            {
                // Guard flag cleared at the end of the method, whether or not the reads succeeded.
                _getting_calib_info = true;

                ProbeCalibData data = new ProbeCalibData();
                DeviceOperationEventArgs res;

                // When disconnected, on_complete still receives a new, empty ProbeCalibData.
                if (this._comms.is_connected)
                {
                    res = new DeviceOperation(new CommandProbeSampleGet(), _comms).RunBlocking();
                    DeviceOperationEventArgs res2 = new DeviceOperation(new CommandProbeSampleCalibGet(), _comms).RunBlocking();
                    // Both the sample reply and the raw calibration reply must succeed; otherwise
                    // data stays empty apart from nothing, and no temperatures are added.
                    if (res.is_success && res.answer.GetTypedResult(out ReplyProbeSampleGet sample_get) &&
                        res2.is_success && res2.answer.GetTypedResult(out ReplyProbeSampleCalibGet calib_get))
                    {
                        // Combines the per-axis RMS values from the calibration reply with the
                        // unit from the sample reply, as an RMS detector value with filtering off.
                        FieldValue field = FieldValue.NewSample(calib_get.rms_total, calib_get.rms_x, calib_get.rms_y, calib_get.rms_z, sample_get.unit, EmData.DetectorType.RMS, EmData.Filtering.FILTERING_OFF);
                        data.field = field;
                        data.voltages_field = calib_get.voltage;
                        data.noise = calib_get.noise;
                        // Timestamp comes from the sample reply's system tick, not from the host
                        // clock.
                        data.SetTimestamp(sample_get.sys_tick);
                        DeviceOperation op_power_get = new DeviceOperation(new CommandGetProbeFeedVolts(), _comms);
                        res = op_power_get.RunBlocking();
                        // Feed voltages are optional: if that read fails, power_plus and
                        // power_minus keep their defaults and the rest of the data is still
                        // delivered.
                        if (res.answer != null && res.answer.GetTypedResult(out ReplyGetProbeFeedVolts v))
                        {
                            data.power_plus = v.v5_plus;
                            data.power_minus = v.v5_minus;
                        }
                        // Note: Read calibration after data because calibration is done in terms of raw magnitude values, no volts nor Field
                        bool res_ok = GetGainDataBlocking();
                        if(res_ok == true)
                        {
                            data.gain_info = this._probe_gain;
                            if (_probe_definition.specs_type != null)
                            {
                                // Call function CompleteCalibrationData
                                var mi = _probe_definition.specs_type.GetMethod("CompleteCalibrationData", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);
                                if (mi != null)
                                {
                                    // The method receives the data object, the freshly read gain
                                    // and the current adjustment elements, and fills data in
                                    // place.
                                    mi.Invoke(null, new object[] { data, this._probe_gain, this._adjustment.elements });
                                }
                            }
                        }
                        // Fan-control temperature is added first and battery temperature second;
                        // consumers relying on order should keep this sequence.
                        data.AddTemperature(new Temperature(_battery.fan_control_temperature_C));
                        data.AddTemperature(new Temperature(_battery.temperature_C));
                    }
                }
                _getting_calib_info = false;

                // Called once per started read, with whatever data could be collected.
                on_complete.SafeInvoke(data);
            }
        }
        /// <summary>
        /// Gets the last sampled FFT per axis from the probe
        /// </summary>
        /// <param name="axis">Axis to get FFT from</param>
        /// <param name="on_complete_user_delegate">Event handler to notify completion</param>
        /// <param name="timeout_msec">Timeout</param>
        public void GetSampleFFT(Geometry.Axis axis = Geometry.Axis.TOTAL, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_msec = 1500)
        {
            // Only one FFT request is allowed in flight; calls made while one is pending are
            // dropped without calling the delegate.
            if (_fft_ops_running <= 0)
            {
                // Newer firmware has a dedicated FFT command; older firmware is asked for a sample
                // on the given axis instead, and the same done handler releases the slot.
                if (_sys.fw_version >= Smp2Specs.FW_VERSION_GET_FFT_CMD_AVAILABLE)
                {
                    RunOperationNonBlocking(new CommandFftGet(axis, timeout_msec), op_GetFFTDone, on_complete_user_delegate);
                    _fft_ops_running++;
                }
                else
                {
                    RunOperationNonBlocking(new CommandProbeSampleGet(axis, timeout_msec), op_GetFFTDone, on_complete_user_delegate);
                    _fft_ops_running++;
                }
            }
        }
        /// <summary>
        /// Retrieves measurement status: HW OL, SAT - Probe resource / HW intensity levels overload & underload
        /// </summary>
        /// <param name="on_complete_user_delegate"></param>
        /// <param name="timeout_ms"></param>
        public void GetMeasurementStatus(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null, int timeout_ms = 5000)
        {
            // Like the FFT path, a second request while one is pending is dropped and its delegate
            // is never called.
            if (_measurement_status_ops_running <= 0)
            {
                RunOperationNonBlocking(new CommandMeasureStatus(timeout_ms), new EventHandler<DeviceOperationEventArgs>(op_MeasureStatusComplete), on_complete_user_delegate);
                _measurement_status_ops_running++;
            }
        }
        void op_MeasureStatusComplete(object sender, DeviceOperationEventArgs event_args)
        {
            // Decremented for every completion, including failures, so a failed request frees the
            // slot.
            _measurement_status_ops_running--;
            // Propagate measurement status to external classes
            if (event_args.answer != null && !event_args.answer.is_error_reply && event_args.answer.GetTypedResult(out ReplyMeasureStatus status))
            {
                OnNewMeasurementStatus.SafeInvoke(status);
            }
        }
        /// <summary>
        /// Count of outstanding FFT requests, raised in GetSampleFFT and lowered in op_GetFFTDone.
        /// </summary>
        int _fft_ops_running = 0;

        /// <summary>
        /// Virtual so derived probes can process FFT replies; an override should still release the
        /// slot, or later GetSampleFFT calls will be dropped.
        /// </summary>
        protected virtual void op_GetFFTDone(object sender, DeviceOperationEventArgs event_args)
        {
            _fft_ops_running--;
            // Clamped so the counter never falls below zero and cannot block future requests.
            _fft_ops_running = Math.Max(0, _fft_ops_running);
        }
        /// <summary>
        /// Count of outstanding measurement status requests; only op_MeasureStatusComplete lowers
        /// it.
        /// </summary>
        int _measurement_status_ops_running = 0;

        /// <summary>
        /// Gets probe voltage read without calibration data
        /// </summary>
        /// <param name="on_complete_user_delegate"></param>
        /// <param name="timeout_msec"></param>
        public void GetVolts(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate, int timeout_msec = 1500)
        {
            RunOperationNonBlocking(new CommandProbeSampleCalibGet(timeout_msec), null, on_complete_user_delegate);
        }
        /// <summary>
        /// Command the probe to calculate a new offset
        /// </summary>
        /// <param name="on_complete_user_delegate"></param>
        public void OffsetMeasure(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // Cleared before sending so readers see no offset and an unknown input while the
            // measurement runs.
            _offset = string.Empty;
            _sensor_input = Probes.SensorState.UNDEFINED;
            RunOperationNonBlocking(new CommandProbeOffsetMeasure(), op_OnOffsetMeasureOperationComplete, on_complete_user_delegate);
        }
        void op_OnOffsetMeasureOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            // With no answer at all, the offset stays empty and no data-updated event is raised.
            if (event_args.answer != null)
            {
                if (event_args.answer.GetTypedResult(out ReplyProbeOffsetMeasure obj))
                {
                    // _offset holds a display string: the reply text on success, the device error
                    // message on an error reply, or "ERROR" for any other reply type.
                    _offset = obj.ToString();
                }
                else if (event_args.answer.GetTypedResult(out ReplyError err))
                {
                    _offset = err.error_message;
                }
                else
                {
                    _offset = "ERROR";
                }
                RaiseDataUpdatedEvent();
            }
        }

        /// <summary>
        /// Re-read the probe offset directly from memory in the microcontroller.
        /// > WARNING: This might take place at the same time the offset is being measured, and thus invalid the mesurement process.
        /// > Use only after calling OffsetMeasure and getting the RESPONSE straight away.
        /// </summary>
        /// <param name="on_complete_user_delegate"></param>
        public void OffsetRead(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // Unlike OffsetMeasure, the sensor input state is left as it is.
            _offset = string.Empty;
            RunOperationNonBlocking(new CommandProbeOffsetRead(), op_OnOffsetReadOperationComplete, on_complete_user_delegate);
        }
        void op_OnOffsetReadOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            if (event_args.answer != null)
            {
                if (event_args.answer.GetTypedResult(out ReplyProbeOffsetRead obj))
                {
                    _offset = obj.ToString();
                }
                else if (event_args.answer.GetTypedResult(out ReplyError err))
                {
                    _offset = err.error_message;
                }
                else
                {
                    _offset = "ERROR";
                }

                RaiseDataUpdatedEvent();
            }
        }

        /// <summary>
        /// Sends a request to the firmware for the CAL chip clasiffication
        /// </summary>
        /// <param name="on_complete_user_delegate"></param>
        public void UpdateInfo(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // The completion handler rebuilds every cached probe field; it is also what starts or
            // stops the poll timer.
            RunOperationNonBlocking(new CommandProbeInfo(), updt_probe_info_OnTransactionComplete, on_complete_user_delegate);
        }
        /// <summary>
        /// Writes Adjustment data into probe chip
        /// </summary>
        /// <param name="adjustment"></param>
        public bool WriteAdjustmentBlocking(ProbeAdjustment adjustment)
        {
            DeviceOperation op = new DeviceOperation(new CommandProbeAdjustmentSet(adjustment), _comms);
            // Returns true when the probe echoes a typed adjustment reply; the cached adjustment
            // then holds that echo, otherwise it is emptied.
            return ProcessAdjustmentSetReply(op.RunBlocking());
        }
        /// <summary>
        /// Writes Adjustment data into probe chip
        /// </summary>
        /// <param name="adjustment"></param>
        public void WriteAdjustment(ProbeAdjustment adjustment, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            RunOperationNonBlocking(new CommandProbeAdjustmentSet(adjustment), op_OnSetAdjustmentOpComplete, on_complete_user_delegate);
        }
        /// <summary>
        /// Writes serial into probe chip
        /// </summary>
        /// <param name="new_serial"></param>
        public void WriteSerial(string new_serial, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // An empty serial is ignored and the delegate is not called.
            if (new_serial.Length > 0)
            {
                RunOperationNonBlocking(new CommandProbeSetSerial(new_serial), op_OnWriteSerialOperationComplete, on_complete_user_delegate);
            }
        }
        /// <summary>
        /// Writes date into probe chip
        /// </summary>
        /// <param name="date_str">New date to write</param>
        public void WriteDate(string date_str, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // A string that DateTime.TryParse rejects is ignored silently, and the delegate is not
            // called.
            if (DateTime.TryParse(date_str, out DateTime new_date))
            {
                RunOperationNonBlocking(new CommandProbeSetDate(new_date), op_OnWriteDateOperationComplete, on_complete_user_delegate);
            }
        }
        /// <summary>
        /// Writes version into probe chip
        /// </summary>
        /// <param name="new_version"></param>
        public void WriteVersion(ProbeVersion new_version, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            RunOperationNonBlocking(new CommandProbeSetVersion(new_version), op_OnWriteVersionOperationComplete, on_complete_user_delegate);
        }
        /// <summary>
        /// Writes class into probe chip
        /// </summary>
        /// <param name="new_class"></param>
        public void WriteClass(ProbeClass new_class, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            RunOperationNonBlocking(new CommandProbeSetClass(new_class), op_OnWriteClassOperationComplete, on_complete_user_delegate);
        }
        public void EnableDataAutoUpdate()
        {
            // The flag is stored even while disconnected, so the next info reply on a live link
            // enables the timer.
            _auto_update_data = true;
            if (_comms.is_connected)
            {
                // Only enabled on a live link; otherwise the info handler enables it once a reply
                // arrives while connected.
                _data_updater_timer.Enabled = true;
            }
        }
        public void DisableDataAutoUpdate()
        {
            _auto_update_data = false;
            // Stops polling immediately; info is still re-read on connect and on system updates.
            _data_updater_timer.Enabled = false;
        }
        /// <summary>
        /// Command the probe to select which wave guide connects to the sensor
        /// </summary>
        /// <param name="new_state"></param>
        /// <returns></returns>
        public bool SensorInputSet(Probes.SensorState new_state)
        {
            // Blocks the calling thread until the probe replies or the operation times out.
            DeviceOperation op = new DeviceOperation(new CommandProbeInputSet(new_state), _comms);
            DeviceOperationEventArgs result = op.RunBlocking();
            bool has_new_value = false;
            if (result.is_success && result.answer.GetTypedResult(out ReplyProbeInputSet obj))
            {
                // Stores the state echoed by the probe rather than new_state; on failure the
                // previous state is kept and false is returned.
                this._sensor_input = obj.sensor_state;
                RaiseDataUpdatedEvent();
                has_new_value = true;
            }
            return has_new_value;
        }
        /// <summary>
        /// Retrieves the offset status
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool OffsetStatusGet(out ProbeSpecs.WP15.OffsetStatus status, int timeout_msec = 2000)
        {
            bool has_new_value = false;
            // Defaults to ANY_FAIL so callers that ignore the return value still see a failing
            // status when no reply was read.
            status = ProbeSpecs.WP15.OffsetStatus.ANY_FAIL;
            DeviceOperation op = new DeviceOperation(new CommandProbeAutozeroWphStatus(timeout_msec), _comms);
            DeviceOperationEventArgs result = op.RunBlocking();
            if (result.is_success && result.answer.GetTypedResult(out ReplyProbeAutozeroWphStatus reply))
            {
                status = reply.status;
                has_new_value = true;
            }
            return has_new_value;
        }
        /// <summary>
        /// Command the probe to start autozero (specific function is determined by the probe)
        /// </summary>
        /// <returns></returns>
        public bool AutozeroWphDcStart()
        {
            bool has_new_value = false;
            DeviceOperation op = new DeviceOperation(new CommandProbeAutozeroWphStart(), _comms);
            DeviceOperationEventArgs result = op.RunBlocking();
            if (result.is_success && result.answer.GetTypedResult(out ReplyProbeAutozeroWphStart obj))
            {
                // Returns the probe's started flag, so a successful exchange can still return
                // false if the probe declined to start.
                has_new_value = obj.started;
            }
            return has_new_value;
        }
        /// <summary>
        /// Command the probe to connect its sensor to the calibration rings
        /// </summary>
        /// <returns></returns>
        public bool OffsetAutozeroBBStart()
        {
            bool has_new_value = false;
            DeviceOperation op = new DeviceOperation(new CommandProbeAutozeroBbStart(), _comms);
            DeviceOperationEventArgs result = op.RunBlocking();
            // Set to UNDEFINED whatever the result, because the sensor input is no longer known
            // once this command is sent.
            this._sensor_input = ProbeSpecs.Probes.SensorState.UNDEFINED;
            if (result.is_success && result.answer.GetTypedResult(out ReplyProbeAutozeroBbStart obj))
            {
                has_new_value = obj.started;
            }
            return has_new_value;
        }
        /// <summary>
        /// Retrieves the status of zero offset command
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool OffsetAutozeroBBStatusGet(out AutozeroStatus status, int timeout_msec = 2000)
        {
            bool has_new_value = false;
            // FAIL_OTHER is the value left in status when no typed reply arrives; the return value
            // tells whether status came from the probe.
            status = AutozeroStatus.FAIL_OTHER;
            DeviceOperation op = new DeviceOperation(new CommandProbeAutozeroBbStatus(timeout_msec), _comms);
            DeviceOperationEventArgs result = op.RunBlocking();
            if (result.is_success && result.answer.GetTypedResult(out ReplyProbeAutozeroBbStatus reply))
            {
                status = reply.status;
                has_new_value = true;

                // INCOMPLETE and PASS both end the process, so the offset is re-read from the
                // probe without blocking; other statuses leave _offset as it is.
                if (status == AutozeroStatus.INCOMPLETE || status == AutozeroStatus.PASS) // Autozero process finished either with success or fail
                {
                    OffsetRead();
                }
            }
            return has_new_value;
        }
        /// <summary>
        /// Command that resets Maximum, Minimum, RMS, Average & Peak values on firmware.
        /// </summary>
        public void ResetMaxMin()
        {
            RunOperationNonBlocking(new CommandResetUiStats());
        }

        protected bool _has_autozero = false;
        /// <summary>
        /// Set while GetCalibInfo_Thread is reading, so overlapping calibration requests are
        /// dropped.
        /// </summary>
        bool _getting_calib_info = false;

        /// <summary>
        /// Event handler for operation completion (for set gain)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="event_args"></param>
        void op_OnSetGainOpComplete(object sender, DeviceOperationEventArgs event_args)
        {
            bool has_new_value = false;

            // A typed reply replaces the cached gain with the probe's echoed level, count and
            // mode; anything else resets it to a default ProbeGain.
            if (event_args.answer != null && event_args.answer.GetTypedResult(out ReplySetGain result))
            {
                _probe_gain = new ProbeGain(result.probe_gain, result.num_gains, result.gain_mode);
                has_new_value = true;
            }
            else
            {
                _probe_gain = new ProbeGain();
            }

            // Raised on success and on failure, since the cached gain changes in both cases.
            RaiseDataUpdatedEvent();

            if (has_new_value == false)
            {
                DebugUtils.Trace("ERROR - Failed to set probe gain");
            }
        }
        /// <summary>
        /// Event handler for operation completion (for write calibration)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="event_args"></param>
        void op_OnSetAdjustmentOpComplete(object sender, DeviceOperationEventArgs event_args)
        {
            ProcessAdjustmentSetReply(event_args);
        }
        /// <summary>
        /// Shared by the blocking and non-blocking adjustment writes so both update the cache and
        /// raise the event the same way.
        /// </summary>
        bool ProcessAdjustmentSetReply(DeviceOperationEventArgs event_args)
        {
            bool success = false;
            if (event_args.answer != null && event_args.answer.GetTypedResult(out ReplyProbeAdjustmentSet result))
            {
                _adjustment = result.adjustment;
                success = true;
                DebugUtils.Trace("SetProbeCalib OK");
            }
            else
            {
                _adjustment = new ProbeAdjustment(new List<double>());
                // The trace includes the raw reply XML when a reply exists, to show what came back
                // instead of an adjustment.
                DebugUtils.Trace("SetProbeCalib ERROR: " + (event_args.answer != null ? event_args.answer.xml_doc.InnerXml : "no answer"));
            }
            RaiseDataUpdatedEvent();
            return success;
        }

        /// <summary>
        /// Resets probe identity, adjustment, limits, gain and offset to their empty forms.
        /// Sensitivity fields, spans and the autozero flag are left unchanged.
        /// </summary>
        bool DiscardAllProbeData()
        {
            _info_is_valid = false;
            _probe_definition = new ProbeDefinition();
            _adjustment = new ProbeAdjustment(new List<double>());
            _limits = new List<Limit.Id>();
            _accepted_gain_modes = new List<Probes.GainMode>();
            _date = string.Empty;
            _serial = string.Empty;
            _offset = string.Empty;
            _probe_gain = new ProbeGain();
            _sensor_input = ProbeSpecs.Probes.SensorState.UNDEFINED;
            return true;
        }
        /// <summary>
        /// Event handler for operation completion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="event_args"></param>
        void updt_probe_info_OnTransactionComplete(object sender, DeviceOperationEventArgs event_args)
        {
            // A null answer leaves all cached data and the timer state untouched.
            if (event_args.answer != null)
            {
                // Cleared before parsing, so a reply that is not probe info, such as an error,
                // leaves the probe with no data instead of stale data from a previous probe.
                DiscardAllProbeData();

                if (event_args.answer.GetTypedResult(out ReplyProbeInfo info))
                {
                    _serial = info.serial;
                    _probe_definition = new ProbeDefinition(_serial, info.version, info.probe_class);
                    _adjustment = info.adjustment;
                    _date = info.date;
                    // Newer firmware reports limits directly; older firmware gets them from the
                    // serial features, e.g. a probe with both features yields [LOW, HIGH, NONE],
                    // so has_limits and has_limit_none are both TRUE.
                    if (_sys.fw_version >= Smp2Specs.FW_VERSION_REPORTS_LIMITS)
                    {
                        _limits = info.limits;
                    }
                    else if (string.IsNullOrEmpty(_serial) == false)
                    {
                        if (ProbeFeatures.hasFeatureLimit(_serial, _probe_definition.p_version.value, ProbeNumbering.Id.SMP2))
                        {
                            _limits.Add(Limit.Id.LOW);
                            _limits.Add(Limit.Id.HIGH);
                        }
                        if (ProbeFeatures.hasFeatureLimitNone(_serial, _probe_definition.p_version.value, ProbeNumbering.Id.SMP2))
                        {
                            _limits.Add(Limit.Id.NONE);
                        }
                    }

                    if (string.IsNullOrEmpty(_serial) == false)
                    {
                        // On older firmware a gain-capable serial gives [FIXED, AUTO] (has_gain
                        // TRUE); on newer firmware the list stays empty here until
                        // GetGainDataBlocking fills it from the reply.
                        if (_sys.fw_version < Smp2Specs.FW_VERSION_PROBES_REPORT_GAINS && ProbeFeatures.hasFeatureGain(_serial, _probe_definition.p_version.value, ProbeNumbering.Id.SMP2))
                        {
                            _accepted_gain_modes.Add(Probes.GainMode.FIXED);
                            _accepted_gain_modes.Add(Probes.GainMode.AUTO);
                        }

                        // Spans are only recomputed for a non-empty serial; otherwise the previous
                        // span list is kept.
                        _spans = ProbeSpecs.Probes.GetSpansAvailable(ProbeSpecs.Probes.getTypeFromSerial(_serial), _probe_definition.p_version, _probe_definition.p_class);

                    }

                    // Marked valid before the gain read, so info_is_valid does not depend on the
                    // gain reply succeeding.
                    _info_is_valid = true;
                    // A blocking read inside this completion handler; the data-updated event below
                    // is raised only after it returns.
                    GetGainDataBlocking();
                    // Correction data is reloaded after each info reply, and its own update event
                    // is forwarded through _correction_OnDataUpdated.
                    _correction.ReloadNonBlocking();
                }
                RaiseDataUpdatedEvent();



                // Reconciles the poll timer on every handled reply: on only when connected with
                // auto update on, off otherwise.
                if (_comms.is_connected && _auto_update_data)
                {
                    this._data_updater_timer.Enabled = true;
                }
                else
                {
                    this._data_updater_timer.Enabled = false;
                }
            }
        }
        void op_OnWriteSerialOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            if (event_args.answer != null)
            {
                // The event is raised only when the echoed serial differs from the cached one; an
                // echo equal to the current serial takes the else branch and is traced as a write
                // error.
                if (event_args.answer.GetTypedResult(out ReplyProbeSetSerial info) && _serial != info.serial)
                {
                    _serial = info.serial;
                    RaiseDataUpdatedEvent();
                    DebugUtils.Trace("Probe - New serial written: " + _serial.ToString());
                }
                else
                {
                    DebugUtils.Trace("Probe - Write serial ERROR");
                }
            }
        }
        void op_OnWriteDateOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            if (event_args.answer != null)
            {
                // Stored as a four-digit year, month and day string, and compared in that same
                // format, so time of day in the reply is ignored.
                if (event_args.answer.GetTypedResult(out ReplyProbeSetDate info) && _date != info.probe_date.ToString("yyyy-MM-dd"))
                {
                    _date = info.probe_date.ToString("yyyy-MM-dd");
                    RaiseDataUpdatedEvent();
                    DebugUtils.Trace("Probe - New date written: " + _date.ToString());
                }
                else
                {
                    DebugUtils.Trace("Probe - Write date ERROR");
                }
            }
        }
        void op_OnWriteVersionOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            if (event_args.answer != null)
            {
                // Changes the version inside the existing definition object rather than creating a
                // new one, so other holders of the definition see it.
                if (event_args.answer.GetTypedResult(out ReplyProbeSetVersion info) && _probe_definition.p_version != info.version)
                {
                    _probe_definition.p_version = info.version;
                    RaiseDataUpdatedEvent();
                    DebugUtils.Trace("Probe - New version written: " + _probe_definition.p_version.ToString());
                }
                else
                {
                    DebugUtils.Trace("Probe - Write version ERROR");
                }
            }
        }
        void op_OnWriteClassOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            // Unlike the other write handlers, a null answer also reaches the error trace here.
            if (event_args.answer != null && event_args.answer.GetTypedResult(out ReplyProbeSetClass info) && _probe_definition.p_class != info.probe_class)
            {
                // As with the version, the class is changed in place on the current definition
                // object.
                _probe_definition.p_class = info.probe_class;
                RaiseDataUpdatedEvent();
                DebugUtils.Trace("Probe - New class written: " + _probe_definition.p_class.ToString());
            }
            else
            {
                DebugUtils.Trace("Probe - Write class ERROR");
            }
        }
        /// <summary>
        /// Fires every interval on a pool thread and only starts a new info request; the reply
        /// handler decides whether the timer stays on.
        /// </summary>
        void _data_updater_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            UpdateInfo();
        }
        void Probe_ConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            if (event_args.conn_status == ConnectionEventArgs.Status.Connected)
            {
                // A new connection may mean a different probe, so the full info read is repeated.
                UpdateInfo();
            }
            else if (event_args.conn_status == ConnectionEventArgs.Status.Disconnected)
            {
                // Discard values
                DiscardAllProbeData();
                RaiseDataUpdatedEvent();
            }
        }
        void Sys_Updated(object sender)
        {
            // Info is re-read after every system update, because limits, gains and the gain read
            // depend on the firmware version held by _sys.
            UpdateInfo();
        }
        void _correction_OnDataUpdated(object sender)
        {
            // Forwards correction changes so listeners on this probe see them through the probe's
            // own event.
            RaiseDataUpdatedEvent();
        }
    }
}
