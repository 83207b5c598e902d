/*
 * Reads the device's StatsCount rows (concept, amount, first and last update) and turns them into
 * lifetime figures: worked time, boot count and an estimated crash count. StatCountData parses one
 * XML row. Statistics fetches the table with a CommandQuery, keeps the valid rows in a dictionary
 * keyed by concept, and combines them with Sys data such as the EEPROM creation date. The
 * dictionary is cleared on disconnect and before each reply is processed. DataUpdated is raised
 * after each reply, on disconnect, and when Sys data changes while both sources are valid.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using Smp2Commands;

namespace Smp
{
    /// <summary>
    /// One StatsCount row parsed from its XML child elements; it is valid only when four recognised
    /// column elements were found.
    /// </summary>
    public class StatCountData
    {
        protected const string NAME_COL_AMOUNT = "amount";
        protected const string NAME_COL_CONCEPT = "concept";
        protected const string NAME_COL_FIRST_UPDATED = "first_updated";
        protected const string NAME_COL_LAST_UPDATED = "last_updated";

        /// <summary>
        /// The amount column; 0 when it is missing or does not parse.
        /// </summary>
        protected int _count;

        /// <summary>
        /// false during construction time,
        /// true if all good at the end of object construction
        /// </summary>
        public bool is_valid
        {
            get { return _is_valid; }
        }
        public string concept
        {
            get
            {
                return _concept;
            }
        }

        public DateTime first_update
        {
            get
            {
                return _first_update;
            }
        }
        public DateTime last_update
        {
            get
            {
                return _last_update;
            }
        }

        public int count
        {
            get
            {
                return _count;
            }
        }
        #region private fields
        protected string _concept=string.Empty;
        /// <summary>
        /// The dates default to the time of construction when their columns are absent; dates that
        /// fail to parse become MaxValue instead.
        /// </summary>
        protected DateTime _first_update=DateTime.Now;
        protected DateTime _last_update=DateTime.Now;
        protected bool _is_valid;
        #endregion
        /// <summary>
        /// A null row leaves is_valid false and the defaults in place.
        /// </summary>
        internal StatCountData(XmlNode count_row)
        {
            int loaded_params = 0;

            if (count_row != null)
            {
                XmlNodeList col_nodes = count_row.ChildNodes;
                foreach (XmlNode col in col_nodes)
                {
                    // Element names are compared case-insensitively, and unrecognised elements are
                    // ignored.
                    if (string.Compare(col.Name, NAME_COL_CONCEPT, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        _concept = col.InnerXml;
                        loaded_params++;
                    }
                    else if (string.Compare(col.Name, NAME_COL_AMOUNT, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        Int32.TryParse(col.InnerXml, out _count);
                        loaded_params++;
                    }
                    else if (string.Compare(col.Name, NAME_COL_FIRST_UPDATED, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        try
                        {
                            _first_update = DateTime.Parse(col.InnerXml);
                        }
                        catch
                        {
                            _first_update = DateTime.MaxValue;
                        }
                        loaded_params++;
                    }
                    else if (string.Compare(col.Name, NAME_COL_LAST_UPDATED, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        try
                        {
                            _last_update = DateTime.Parse(col.InnerXml);
                        }
                        catch
                        {
                            _last_update = DateTime.MaxValue;
                        }
                        loaded_params++;
                    }
                }
                // loaded_params counts recognised elements, so an amount or a date that failed to
                // parse still counts toward the four.
                _is_valid = (loaded_params == 4) ? true : false;

            }
        }
    }

    public class Statistics : SmpComponent
    {
        protected const string LABEL_SYSINIT = "system_init";
        protected const string LABEL_SYSOFF = "system_off";
        protected const string LABEL_WORKED_TIME = "device_on_seconds";
        protected const string LABEL_PROBE_COUNT = "probe_connected";
        protected const string LABEL_USB_COUNT = "usb_connected";

        #region public properties
        public bool data_is_valid
        {
            // True only when both the StatsCount reply and the Sys info have been loaded.
            get { return _db_data_is_valid && _system.info_is_valid; }
        }
        public TimeSpan worked_time
        {
            get
            {
                if (_db_data_is_valid && _stat_counts.ContainsKey(LABEL_WORKED_TIME))
                {
                    // The device_on_seconds amount is a number of seconds; for example, 7200 gives
                    // two hours. Zero when unknown.
                    return new TimeSpan(0, 0, _stat_counts[LABEL_WORKED_TIME].count);
                }
                return new TimeSpan(0);
            }
        }
        public DateTime first_turn_on
        {
            get
            {
                // Stays MinValue when the Sys info is not valid or its EEPROM date does not parse.
                DateTime date_stamp=DateTime.MinValue;
                if(_system.info_is_valid)
                {
                    try
                    {
                        date_stamp = DateTime.Parse(_system.eeprom_creation_date);
                    }
                    catch{}
                }
                    return date_stamp;                
            }
        }
        public int system_init_count
        {
            get
            {
                // -1 means there is no valid system_init row.
                int val = -1;
                if(_db_data_is_valid && _stat_counts.ContainsKey(LABEL_SYSINIT))
                {
                    val= _stat_counts[LABEL_SYSINIT].count;
                }
                return val;                
            }
        }
        // estimated from the difference between system inits and system offs
        public int system_crashes_count
        {
            get
            {
                int crashes = -1;
                if (_db_data_is_valid && _stat_counts.ContainsKey(LABEL_SYSINIT) && _stat_counts.ContainsKey(LABEL_SYSOFF))
                {
                    // Inits minus offs minus one; for example, 10 inits and 7 offs give 2. When
                    // data is missing the result is 0, not -1 as in system_init_count, and it goes
                    // negative when offs are not fewer than inits.
                    crashes = _stat_counts[LABEL_SYSINIT].count - _stat_counts[LABEL_SYSOFF].count -1;
                }else{
                    crashes = 0;
                }
                return crashes;
            }
        }
        public float worked_minutes_per_crash
        {
            get
            {
                // Without a positive crash count, the total worked minutes are returned undivided.
                // For example, 600 minutes and 2 crashes give 300 minutes, which
                // worked_hours_per_crash turns into 5 hours.
                float result = (float)(this.worked_time.TotalMinutes * 1.0);
                if (this.system_crashes_count > 0)
                {
                    result /= (float)this.system_crashes_count;
                }
                return result;
            }
        }
        public float worked_hours_per_crash
        {
            get
            {
              return this.worked_minutes_per_crash / 60.0f;
            }
        }
        #endregion
        protected bool _db_data_is_valid;
        protected DateTime _data_retrieve_time;
        protected Sys _system;
        protected Database _db;
        /// <summary>
        /// Replaced by a new dictionary on every discard, so a reference held elsewhere keeps the
        /// old contents.
        /// </summary>
        public Dictionary<string, StatCountData> _stat_counts;

        internal Statistics(Database db, Sys system, Communications comms): base(comms)
        {
            _db = db;
            _system = system;

            // Starts in the invalid state and then requests the stats; the reply arrives
            // asynchronously.
            DiscardStatsData();

            GetStatsInfo();

            _comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(my_comms_OnConnectionStateChanged);
            _system.OnDataUpdated += new Action<object>(system_OnDataUpdated);
        }


        /// <summary>
        /// Non blocking call, the result is processed when the operation completes.
        /// This method reads the system statistics stored in DB, only the ones that laways will be stored
        /// 1 - time from first turn on
        /// 2 - system inits done (can use to get a satistics of crashes)
        /// 3 - worked time on the device
        /// </summary>
        public void GetStatsInfo(EventHandler<DeviceOperationEventArgs> on_complete_user_delegate=null)
        {
                // Query with a 2500 ms timeout; op_OnGetStatsInfoOperationComplete processes the
                // reply, and the optional user delegate is also handed to RunOperationNonBlocking.
                RunOperationNonBlocking(new CommandQuery("SELECT * FROM StatsCount", 2500),
                    new EventHandler<DeviceOperationEventArgs>(op_OnGetStatsInfoOperationComplete), on_complete_user_delegate);
        }

        void system_OnDataUpdated(object sender)
        {
            // Sys changes are passed on to listeners only once both sources are valid.
            if (_system.info_is_valid && _db_data_is_valid)
            {
                TRACE_STATS();
                RaiseDataUpdatedEvent();
            }
        }
        void my_comms_OnConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            if (event_args.conn_status == ConnectionEventArgs.Status.Connected)
            {
                GetStatsInfo();
            }
            else
            {
                // Any state other than Connected clears the stats and notifies listeners.
                DiscardStatsData();
                RaiseDataUpdatedEvent();
            }
        }
        #region private stuff - US
        private void DiscardStatsData()
        {
            _stat_counts = new Dictionary<string, StatCountData>();
            _db_data_is_valid = false;
        }
        /// <summary>
        /// Event called when a get database op is finished
        /// Events are FIFO resolved in GUI message queue
        /// This method will trigger the RaiseDataUpdatedEvent event if neded
        /// </summary>
        /// <param name="sender">the comms handler that will nottify the op finish</param>
        /// <param name="event_args">arguments carried by the op</param>
        private void op_OnGetStatsInfoOperationComplete(object sender, DeviceOperationEventArgs event_args)
        {
            try
            {
                // Cleared first, so a reply that is not a ReplyQuery leaves the stats invalid;
                // listeners are still notified below.
                DiscardStatsData();
                ReplyQuery reply;
                if (event_args.answer.GetTypedResult<ReplyQuery>(out reply))
                {
                    _data_retrieve_time = DateTime.Now;
                    StatCountData new_stat;
                    foreach (XmlNode stats_row in reply.rows_in_xml)
                    {                                                
                        new_stat = new StatCountData(stats_row);
                        if(new_stat.is_valid) // skip incomplete rows
                        {
                            // Dictionary.Add throws on a repeated concept; the catch below reports
                            // it, the stats stay invalid and DataUpdated is not raised.
                            _stat_counts.Add(new_stat.concept, new_stat); // No duplicates expected
                        }
                    }
                    _db_data_is_valid = true;
                }
                if (comms.is_connected && _system.info_is_valid)
                {
                        TRACE_STATS();
                }
                RaiseDataUpdatedEvent();
            }
            catch (Exception x)
            {
                Utils.ExceptionUtils.ReportProblem(x);
            }
        }
        protected void TRACE_STATS()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Device stats:" + Environment.NewLine);
            sb.Append("First run      = " + first_turn_on.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine);
            sb.Append("Worked time    = " + Utils.StringUtils.FormatTimeSpan(worked_time, 0) + Environment.NewLine);
            sb.Append("System crashes = " + system_crashes_count.ToString());
            if(system_crashes_count > 0)
            {
                // Average time between crashes; for example, 36000 worked seconds over 4 crashes
                // gives 9000 s, which is 2.5 hours.
                sb.Append(" (one crash every " + Utils.StringUtils.FormatTimeSpan(new TimeSpan(0,0,(int)(worked_time.TotalSeconds/system_crashes_count)),0) + ")"); 
            }
            Utils.DebugUtils.Trace(sb.ToString());
        }
        #endregion
    }
}
