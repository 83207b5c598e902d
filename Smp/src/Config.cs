/*
 * Gives access to a measurement device's configuration: the device's clock comes from asynchronous
 * device commands, and stored display and alarm settings come from blocking queries on a Conf
 * table. GetConfigInfo and SetTime first clear the cached time info, then start a non-blocking
 * operation. That operation's completion handler stores the device's reported local time together
 * with the PC time at which it arrived, then raises the data-updated event. The time offset is
 * computed from this stored pair. Settings are read fresh from the database on every getter call,
 * and a built-in default is used when no row is found. Any connection state change triggers a new
 * time fetch.
 */
using System;
using System.Data;

using Smp2Commands;
using Physics;
using Utils;
using ProbeSpecs;


namespace Smp
{
    public class Config : SmpComponent
    {
        #region PUBLIC TYPES

        /// <summary>
        /// The member names are used verbatim as the param key in the Conf query through
        /// ToString(), so renaming a member changes which row is read. The trailing comments give
        /// the type each stored integer is converted to.
        /// </summary>
        public enum ConfSetting
        {
            db_version,                 // int
            off_after_measure,          // bool
            prnscr_last_sample,         // bool
            save_axes,                  // bool
            save_measure_name,          // bool
            gps_on_at_startup,          // bool
            gps_display_format,         // bool
            lcd_auto_adjust,            // bool
            lcd_manual_level,           // int
            screensaver_delay_sec,      // int
            auto_turn_off_delay_sec,    // int
            alarm_is_on,                // bool
            /// <summary>
            /// Stored as an integer a hundred times the level, so a stored 550 is read back by
            /// getFloatConfigValue as 5.5.
            /// </summary>
            alarm_E_Vm_x_100,           // int (x100)
            alarm_E_disp_units,         // FieldUnits.units
            alarm_H_uT_x_100,           // int (x100)
            alarm_H_disp_units,         // FieldUnits.units
            data_display_unit_E,        // FieldUnits.units
            data_display_unit_H,        // FieldUnits.units
            data_field,                 // FieldUnits.types
            exboard_baudrate,           // int
            exp400_filter,              // int - index in combobox
            exp400_sel_axis,            // int - index in combobox
            exp400_avg,                 // int - index in combobox
            exp400_span,                // int - index in combobox
            exp400_window,              // int - index in combobox
            zero_base_plots,            // bool
            graph_timespan_sec,         // int
            sampling_mode,              // Probes.SamplingMode
            cursor_bin_num,             // int
            date_string_format,         // int (DateStringFormat)
            fft_can_display_all_axis     // bool
        }


        /// <summary>
        /// Stored as its integer position and cast back without a range check. For example, 1 reads
        /// as DATE_FORMAT_MM_DD_YYYY_SLASH.
        /// </summary>
        public enum DateStringFormat { DATE_FORMAT_YYYY_MM_DD_DASH, DATE_FORMAT_MM_DD_YYYY_SLASH, DATE_FORMAT_DD_MM_YYYY_DASH, DATE_FORMAT_INVALID }

        #endregion


        #region PUBLIC INTERFACE

        //==============================================================================================================
        // PUBLIC INTERFACE
        //==============================================================================================================

        #region Public members
        public bool info_is_valid               { get { return _info_is_valid; } }
        public string local_time                { get { return _local_time; } }

        /// <summary>
        /// Device clock minus PC clock, both taken at the moment the last reply was handled. A
        /// device time of 10:00:05 read at PC time 10:00:00 gives 5. If the time string is empty or
        /// unparsable, DateTime.MaxValue is used, so the result becomes a very large positive
        /// number rather than 0. Only an exception makes it return 0.
        /// </summary>
        public double dev_to_pc_time_diff_secs
        { 
            get
            {
                double diff_secs = 0; 
                try
                {
                    DateTime dev_dt    = DateTime.MaxValue;
                    bool dev_parsed_ok = false; 
                          
                    if (!String.IsNullOrEmpty(this.local_time) )
                    {
                        // DateTime.TryParse uses the current culture, so the device's time string
                        // must match the PC's date format to parse.
                        dev_parsed_ok = DateTime.TryParse(this.local_time, out dev_dt);                            
                    }
                    if (!dev_parsed_ok)
                    {
                        dev_dt = DateTime.MaxValue;
                    }
                    diff_secs = (dev_dt - _pc_time).TotalSeconds;
                }
                catch {   }
                return diff_secs;
            }
        }
        #endregion


        #region Lifetime
        /// <summary>
        /// The info request is started before the handler is subscribed. From then on, every
        /// connection state change issues a new request.
        /// </summary>
        internal Config(Communications comms, Database db) : base(comms)
        {
            _db = db;
            GetConfigInfo(); 
            _comms.OnConnectionStateChanged += my_comms_OnConnectionStateChanged;
        }
        ~Config()
        {

        }
        #endregion


        #region Blocks / non blocks
        /// <summary>
        /// The cache is cleared before the request is sent, so info_is_valid stays false until
        /// op_OnGetCfgInfoOperationComplete stores a successful reply.
        /// </summary>
        public void GetConfigInfo (EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            DiscardConfigData(); 
            RunOperationNonBlocking(new CommandInfoConfig(3000), op_OnGetCfgInfoOperationComplete, on_complete_user_delegate);
        }


        /// <summary>
        /// The reply to the set-time command carries the device's resulting local time, which
        /// op_OnSetTimeOperationComplete stores as if a fresh info request had been made.
        /// </summary>
        public void SetTime (DateTime new_time, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            DiscardConfigData();
            RunOperationNonBlocking(new CommandSetTime(new_time, 5000), op_OnSetTimeOperationComplete, on_complete_user_delegate);
        }

        /// <summary>
        /// Runs on the caller's thread and returns true only when the reply parses and echoes all
        /// five requested values exactly. A failed parse or any mismatched field gives false.
        /// </summary>
        public bool SetMeasureConfBlocking (int meas_time_sec, int log_interval_ms, Probes.SamplingMode sampling_mode, Probes.AvgType average_type, int avg_interval_ms)
        {
            bool response_valid = false;
            CommandSetMeasureConf cmd = new CommandSetMeasureConf (meas_time_sec, log_interval_ms, sampling_mode, average_type, avg_interval_ms, 2000);
            DeviceOperation op = new DeviceOperation (cmd, _comms);
            DeviceOperationEventArgs op_result = op.RunBlocking ();
            ReplySetMeasureConf reply;
            
            if (op_result.answer.GetTypedResult (out reply))
            {
                if (reply.avg_interval_ms == avg_interval_ms && reply.avg_type == average_type &&
                    reply.log_interval_ms == log_interval_ms && reply.sampling_mode == sampling_mode &&
                    reply.meas_time_s == meas_time_sec)
                {
                    // response is Ok
                    response_valid = true;
                }
            }
            return response_valid;
        }


        /// <summary>
        /// This and each getter below run a new blocking database query on every call, with nothing
        /// cached. The second argument is returned when the setting row is missing or unreadable.
        /// </summary>
        public int getDbVersion()
        {
            return getIntConfigValue(ConfSetting.db_version, 1);
        }

        public bool getTurnsOffAfterMeasure()
        {
            return getBoolConfigValue(ConfSetting.off_after_measure, false);
        }

        public bool getMakesScreenshotOnLastSample()
        {
            return getBoolConfigValue(ConfSetting.prnscr_last_sample, true);
        }
        public bool getSavesMeasureName()
        {
            return getBoolConfigValue(ConfSetting.save_measure_name, false);
        }
        public bool getTurnGpsOnAtStartup()
        {
            return getBoolConfigValue(ConfSetting.gps_on_at_startup, false);
        }
        public bool getLcdAutoAdjusts()
        {
            return getBoolConfigValue(ConfSetting.lcd_auto_adjust, true);
        }
        public int getScreensaverDelaySec()
        {
            return getIntConfigValue(ConfSetting.screensaver_delay_sec, 1800);
        }
        public int getAutoTurnOffDelaySec()
        {
            return getIntConfigValue(ConfSetting.auto_turn_off_delay_sec, 0);
        }
        public bool getAlarmIsOn()
        {
            return getBoolConfigValue(ConfSetting.alarm_is_on, false);
        }
        /// <summary>
        /// The default of 5 is returned as is, while a stored value is divided by 100. A stored 500
        /// and a missing row therefore both give 5.
        /// </summary>
        public float getAlarmELevelVm()
        {
            return getFloatConfigValue(ConfSetting.alarm_E_Vm_x_100, 5);
        }
        public float getAlarmHLeveluT()
        {
            return getFloatConfigValue(ConfSetting.alarm_H_uT_x_100, 2);
        }
        /// <summary>
        /// The stored integer is cast to the enum without checking that it names a defined member.
        /// </summary>
        public FieldUnits.Units getAlarmELevelUnits()
        {
            return (FieldUnits.Units)getIntConfigValue(ConfSetting.alarm_E_disp_units, (int)FieldUnits.Units.VOLTS_PER_METER);
        }
        public FieldUnits.Units getAlarmHLevelUnits()
        {
            return (FieldUnits.Units)getIntConfigValue (ConfSetting.alarm_H_disp_units, (int)FieldUnits.Units.MICROTESLAS);
        }
        public FieldUnits.Units getDisplayEFieldUnits()
        {
            return (FieldUnits.Units) getIntConfigValue (ConfSetting.data_display_unit_E, (int)FieldUnits.Units.VOLTS_PER_METER);
        }
        public FieldUnits.Units getDisplayHFieldUnits()
        {
            return (FieldUnits.Units) getIntConfigValue (ConfSetting.data_display_unit_H, (int)FieldUnits.Units.MICROTESLAS);
        }
        public int getGraphTimespanSec()
        {
            return getIntConfigValue(Config.ConfSetting.graph_timespan_sec, 360);
        }
        public bool getGraphsAreZeroBased()
        {
            return getBoolConfigValue(Config.ConfSetting.zero_base_plots, true);
        }

        public int getFftCursorBinNumber()
        {
            return getIntConfigValue(ConfSetting.cursor_bin_num, 200);
        }

        public DateStringFormat getDateStringFormat()
        {
            return (DateStringFormat)getIntConfigValue(ConfSetting.date_string_format, (int)DateStringFormat.DATE_FORMAT_DD_MM_YYYY_DASH);
        }
        public bool FftWithAllAxisIsEnabled()
        {
            return getBoolConfigValue(ConfSetting.fft_can_display_all_axis, false);
        }

        /// <summary>
        /// Any nonzero stored integer counts as true. For example, a stored 2 gives true and a
        /// stored 0 gives false.
        /// </summary>
        private bool getBoolConfigValue(ConfSetting setting, bool def_value)
        {
            int db_value;
            bool value_found;
            bool answer;

            value_found = getConfigValueBlocking (setting, out db_value);
            if (value_found)
            {
                answer = (db_value != 0);
            }
            else
            {
                answer = def_value;
            }
            return answer;
        }
        private float getFloatConfigValue(ConfSetting setting, float def_value)
        {
            int db_value;
            bool value_found;
            float answer;

            value_found = getConfigValueBlocking(setting, out db_value);
            if (value_found)
            {
                // Computed in double before narrowing to float, so a stored 123 becomes 1.23f.
                answer = (float)((double)db_value / 100.0);
            }
            else
            {
                answer = def_value;
            }
            return answer;
        }
        
        private int getIntConfigValue(ConfSetting setting, int def_value)
        {
            int value;

            if (getConfigValueBlocking(setting, out value) == false)
            {
                value = def_value;
            }
            return value;
        }

        /// <summary>
        /// Returns true only when the query succeeds, a row exists and its first column casts to
        /// String. If the cast throws, the method returns false. A string that fails int.TryParse
        /// still returns true, with result set to 0.
        /// </summary>
        private bool getConfigValueBlocking(ConfSetting setting, out int result)
        {
            bool result_valid = false;            
            String query;
            DataTable dbAnswered = null;

            // -1 is left in result only when false is returned, and every caller then substitutes
            // its own default.
            result = -1;
            // The enum name is pasted directly into the SQL text, which works because ConfSetting
            // names contain only letters, digits and underscores.
            query = "SELECT setting FROM Conf WHERE param = '" + setting.ToString() + "'";

            if (_db.RunQueryBlocking(query, ref dbAnswered, 3000) == true && dbAnswered.Rows.Count > 0)
            {
                try
                {
                    String db_value;
                    // Only the first row's first column is read. If several rows share the same
                    // param, the rest are ignored.
                    db_value = (String)dbAnswered.Rows[0][0];
                    int.TryParse(db_value, out result);
                    result_valid = true;
                }
                catch
                {
                    
                }
            }
            return result_valid;
        }
        #endregion


        #region Events
        /// <summary>
        /// Fires on any state change, including a disconnect, and each time the cached info is
        /// cleared and requested again.
        /// </summary>
        void my_comms_OnConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            GetConfigInfo();
        }
        #endregion

        #endregion



        #region PRIVATE INTERFACE
        //==============================================================================================================
        // PRIVATE INTERFACE
        //==============================================================================================================

        protected Database _db;

        // Info
        protected bool _info_is_valid;
        protected String _local_time;
        /// <summary>
        /// Stored together with _local_time so that dev_to_pc_time_diff_secs compares two clocks
        /// read at the same moment.
        /// </summary>
        protected DateTime _pc_time;     // for computing the delay



        /// <summary>
        /// Puts the object back into the not-yet-answered state that info_is_valid reports.
        /// local_time becomes empty and _pc_time becomes DateTime.MinValue.
        /// </summary>
        private void DiscardConfigData()
        {
            _info_is_valid = false; 
            _local_time = String.Empty;
            _pc_time = DateTime.MinValue;

        }


        /// <summary>
        /// On a reply that fails to parse, the fields keep their cleared values. The event is still
        /// raised, so listeners must check info_is_valid rather than assume success.
        /// </summary>
        private void op_OnGetCfgInfoOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            ReplyInfoConfig info_cfg_data;
            
            if (event_args.answer.GetTypedResult (out info_cfg_data))
            {
                _local_time      = info_cfg_data.local_time;                   
                // DateTime.Now is read here, when the reply is handled, so any delay before this
                // handler runs is counted as clock offset.
                _pc_time         = DateTime.Now;
                _info_is_valid = true;
            }       
            RaiseDataUpdatedEvent();
        }

        /// <summary>
        /// Mirrors op_OnGetCfgInfoOperationComplete with the set-time reply type. The event is
        /// raised on failure as well.
        /// </summary>
        private void op_OnSetTimeOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            ReplySetTime time_data;            
            
            if (event_args.answer.GetTypedResult(out time_data))
            {
                _local_time      = time_data.local_time;
                _pc_time         = DateTime.Now;
                _info_is_valid = true;
            }
            RaiseDataUpdatedEvent();
        }        
        #endregion
    }
}
