/*
 * Keeps cached facts about the device's SQLite database and gives callers ways to query it over
 * the shared Communications link. Single queries are wrapped in QueryOp objects and run either
 * blocking or with a callback. Whole tables are read page by page on a BackgroundWorker that runs
 * BckGetQuery. On construction and on every connection change, the cached facts (creation date,
 * file size, SQLite version, schema version) are cleared and reloaded through LoadDbData and
 * OnDbCreationRetrieved, which also enables a timer that polls the file size. Page size comes from
 * limit_rows_measures, fixed by the link type in the constructor. GetMeasures reads the schema
 * version from Conf before its first paged read, because the join BckGetQuery builds depends on
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Utils;
using Smp2Commands;
using System.ComponentModel;
using System.Timers;

namespace Smp
{
    /// <summary>
    /// class Database, holds user storage and queries for stored data
    /// </summary>
    public class Database : SmpComponent
    {
        #region Constants
        /// <summary>
        /// Table of param/setting pairs; GetMeasures reads db_version from it, and SetUnitE and
        /// SetUnitH write display units into it.
        /// </summary>
        public const string CONFIG_TABLE = "Conf";

        // arguments for background query
        private const string TABLE = "table";
        /// <summary>
        /// GetSnapshots and GetMeasures store their arguments under these keys before calling
        /// RunWorkerAsync, and BckGetQuery reads them back; without a TIMEOUT entry BckGetQuery
        /// keeps its 3000 ms default.
        /// </summary>
        private const string TIMEOUT = "timeout";
        /// <summary>
        /// Column of Samples and MeasureStats that holds the id of the owning measurement; it is
        /// used in queries, not as a worker argument key.
        /// </summary>
        private const string MEASURE_ID = "meas_id";
        private const string GUI_CALLBACK_STR = "guiCallback";

        // TABLES with optimized query only if have the table name".
        private const string MEASURES_TABLE = "Measures";
        /// <summary>
        /// MEASURES_TABLE, declared just above, is the only table for which BckGetQuery builds a
        /// joined query; every other table gets a plain paged SELECT *.
        /// </summary>
        private const string MEASURE_PROFILE_TABLE = "MeasureProfile";
        private const string SNAPSHOTS_TABLE = "Snapshots";
        private const string PROBES_TABLE = "Probes";
        private const string SAMPLES_TABLE = "Samples";
        private const string GPS_SAMPLES_TABLE = "GpsSamples";
        private const string MEASURE_STATS = "MeasureStats";

        // name of the database file in the device
        private const string DB_FILE = "smp2_db.sl3";

        #endregion

        #region public properties - readable from user

        // the database creation date 
        public DateTime db_creation_date
        {
            get { return _db_creation_date; }
        }
        // database size in KB
        public long db_size
        {
            get
            {
                return _db_size;
            }
            // Setting the size also stamps db_size_updated_time; because OnUpdateDatabaseData
            // assigns only when the size differs, the stamp marks the last read that found a new
            // size.
            protected set
            {
                _db_size = value;
                _db_size_time = DateTime.Now;
            }
        }
        // sqlite version
        public string sqlite_version
        {
            get
            {
                return _sqlite_version;
            }
        }
        /// <summary>
        /// Time of the last db_size assignment; DateTime.MinValue after DiscardDbData.
        /// </summary>
        public DateTime db_size_updated_time
        {
            get
            {
                return _db_size_time;
            }
        }
        // interface to measures
        public Measures measures
        {
            get
            {
                return _measures;
            }
        }
        #endregion

        #region Private fields
        // the creation date of the database
        protected DateTime _db_creation_date;
        // the size of the db in Kb
        protected long _db_size;
        protected DateTime _db_size_time;
        protected string _sqlite_version;
        /// <summary>
        /// Schema version read from Conf by GetMeasures; 0 means not read yet or unparsable, and
        /// BckGetQuery joins MeasureStats only when it is 8 or more.
        /// </summary>
        protected int _db_version;
        protected Measures _measures;
        //
        private Timer _size_update_timer;
        /// <summary>
        /// Replaced on each GetSnapshots or GetMeasures call, so only the most recent worker is
        /// referenced, and only that one is checked by the finalizer.
        /// </summary>
        private BackgroundWorker query_worker;
        /// <summary>
        /// Rows per page for BckGetQuery and the default limit of GetSamples; the constructor
        /// overwrites this 50 with 40 or 75 in both branches.
        /// </summary>
        private int limit_rows_measures =50;
        #endregion

        internal Database(Communications comms)
            : base(comms)
        {
            // 60 * 3 * 1000 + 1000 = 181000 ms, three minutes and one second between size polls;
            // the timer stays off until a connection change or a successful OnDbCreationRetrieved
            // enables it.
            _size_update_timer = new Timer(60 * 3 * 1000.0 + 1000);
            _size_update_timer.Elapsed += new ElapsedEventHandler(OnUpdateDatabaseData);
            _size_update_timer.AutoReset = true;
            _size_update_timer.Enabled = false;

            // Clears the cached facts and starts the asynchronous StatsCount query before
            // _measures is created; the callback it sets up does not use _measures.
            LoadDbData();
            _measures = new Measures(this, comms);

            // LOAD LESS MEASUREMENTS IF IN SERIAL MODE FOR FASTER QUERY
            if (comms.is_connected_fiber)
            {
                // 40 rows per page while the fiber link is up, 75 otherwise; this is decided once,
                // here, and not revisited on later connection changes.
                limit_rows_measures = 40;
            }
            else
            {
                limit_rows_measures = 75;
            }

            // From here on, every connection state change clears and reloads the cached facts.
            _comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(UserData_ConnectionStateChanged);
        }
        ~Database()
        {
            // Only the most recent worker can be seen here; if it is still busy it is traced, not
            // cancelled.
            if (query_worker != null && query_worker.IsBusy)
            {
                DebugUtils.Trace("Database background worker STILL WORKING");
            }
        }

        #region Non Blocking High level query to database

        /// <summary>
        /// Non blocking, run query and return the result in the call-back method user defined delegate parameter
        /// <see cref="SmpComponent.RunOperationNonBlocking"/>
        /// </summary>
        /// <param name="query">the string of the query to execute</param>
        /// <param name="callback">the paramater to get when completed</param>
        public void RunQuery(string query, EventHandler<QueryOpEventArgs> callback, int timeout_msec = 5000)
        {
            // A null query is dropped, and the callback is never invoked.
            if (query != null)
            {
                QueryOp new_op = new QueryOp(query, timeout_msec, _comms);
                if (callback != null)
                {
                    new_op.OnQueryComplete += callback;
                }
                // Returns at once; the result arrives through OnQueryComplete.
                new_op.RunNonBlocking();
            }
        }
        public void GetSnapshots(EventHandler<BackGroundDataGotEventArgs> callback, ProgressChangedEventHandler progressCallback, int timeout_msec = 2000)
        {
            // Each call creates a fresh worker; a previous one that is still busy keeps running
            // but is no longer referenced.
            query_worker = new BackgroundWorker();
            query_worker.WorkerSupportsCancellation = true;

            Dictionary<string, object> args = new Dictionary<string, object>();
            // No TIMEOUT entry is added, so each page query in BckGetQuery waits 3000 ms.
            args.Add(TABLE, SNAPSHOTS_TABLE);
            if (callback != null)
            {
                args.Add(GUI_CALLBACK_STR, callback);
            }
            if (progressCallback != null)
            {
                // Progress is enabled only when a handler is given; BckGetQuery reports 0, then a
                // percentage per page, then 100.
                query_worker.WorkerReportsProgress = true;
                query_worker.ProgressChanged += new ProgressChangedEventHandler(progressCallback);
            }
            query_worker.DoWork += new DoWorkEventHandler(BckGetQuery);
            // Returns at once; the merged table arrives in a single callback at the end of
            // BckGetQuery, raised on the worker thread.
            query_worker.RunWorkerAsync(args);
        }

        public void getHistoricProbes(EventHandler<DataGotEventArgs> callback = null, int timeout_msec = 2000)
        {
            // Reads the whole Probes table as one DataTable in a single non-blocking query.
            QueryOp new_op = new QueryOp("SELECT * FROM Probes", timeout_msec, _comms, typeof(DataTable), callback);
            new_op.RunNonBlocking();
        }
        public void getMeasurementProfile(EventHandler<DataGotEventArgs> callback = null, int timeout_msec = 2000)
        {
            QueryOp new_op = new QueryOp("SELECT * FROM " + MEASURE_PROFILE_TABLE, timeout_msec, _comms, typeof(DataTable), callback);
            new_op.RunNonBlocking();
        }

        // get the measures in the db
        // this will query 'limit_rows_measures' at a time
        public void GetMeasures(EventHandler<BackGroundDataGotEventArgs> callback, ProgressChangedEventHandler progressCallback, int timeout_msec = 5000)
        {
            // The schema version is read once, blocking for up to 3 s, before the worker starts,
            // because BckGetQuery picks its join from it; if the read or the parse fails it stays
            // 0 and is retried on the next call.
            if (_db_version == 0)
            {
                DataTable db_ver = null; ;
                if (RunQueryBlocking("SELECT setting from Conf WHERE param='db_version'", ref db_ver, 3 * 1000))
                {
                    if (db_ver.Rows.Count > 0)
                    {
                        Int32.TryParse(db_ver.Rows[0][0].ToString(), out _db_version);

                    }
                }

            }
            query_worker = new BackgroundWorker();
            query_worker.WorkerSupportsCancellation = true;
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add(TABLE, MEASURES_TABLE);
            args.Add(TIMEOUT, timeout_msec);
            if (callback != null)
            {
                args.Add(GUI_CALLBACK_STR, callback);
            }
            if (progressCallback != null)
            {
                query_worker.WorkerReportsProgress = true;
                query_worker.ProgressChanged += new ProgressChangedEventHandler(progressCallback);
            }
            query_worker.DoWork += new DoWorkEventHandler(BckGetQuery);
            query_worker.RunWorkerAsync(args);
        }

        // get the measure id from Sample Id
        public void GetMeasurementIdFromSampleId(string sample_id, EventHandler<DataGotEventArgs> callback, int timeout_msec = 2000)
        {
            // SqlInteger turns a non-numeric id into NULL, and id=NULL is never true, so the query
            // then selects no row.
            string where_cond = " WHERE id=" + SqlInteger(sample_id);
            QueryOp new_op = new QueryOp("SELECT " + MEASURE_ID + " FROM " + SAMPLES_TABLE + where_cond + " LIMIT 1",
                timeout_msec, _comms, typeof(string), callback);
            new_op.RunNonBlocking();
        }

        // get blocking the list of snapshots associated to a measurement id
        public DataTable GetSnapshotsByMeasIdBlocking(int meas_id, int timeout_msec = 2000)
        {

            DataTable result = null;

            string meas_id_str;
            // Snapshots are not selected by measurement id; they are taken by sample_id lying
            // between the lowest and highest sample id of the measurement. A measurement with no
            // samples gives NULL bounds and therefore no snapshots.
            meas_id_str = " WHERE " + MEASURE_ID + "=" + meas_id.ToString();

            QueryOp new_op = new QueryOp(
                "select * FROM " + SNAPSHOTS_TABLE + " WHERE sample_id>=" +
               "(SELECT min(id) FROM " + SAMPLES_TABLE + meas_id_str + ") and sample_id<= " +
               "(SELECT max(id) FROM " + SAMPLES_TABLE + meas_id_str + ");",
                timeout_msec, _comms, typeof(DataTable), null);
            // Blocks until a reply arrives or the timeout passes; on failure the method returns
            // null rather than an empty table.
            var temp = new_op.RunBlocking();

            if (temp.is_success)
            {
                result = temp.data;
            }
            return result;
        }
        // get not-blocking the list of snapshots associated to a measurement id
        public void GetSnapshotsByMeasIdNonBlocking(int meas_id,  EventHandler<DataGotEventArgs> callback=null, int timeout_msec = 2000)
        {
            string meas_id_str;
            meas_id_str = " WHERE " + MEASURE_ID + "=" + meas_id.ToString();

            // Same sample-id range query as GetSnapshotsByMeasIdBlocking, with the result handed
            // to the callback instead of returned.
            QueryOp new_op = new QueryOp(
                "select * FROM " + SNAPSHOTS_TABLE + " WHERE sample_id>=" +
               "(SELECT min(id) FROM " + SAMPLES_TABLE + meas_id_str + ") and sample_id<= " +
               "(SELECT max(id) FROM " + SAMPLES_TABLE + meas_id_str + ");",
                timeout_msec, _comms, typeof(DataTable), callback);
            new_op.RunNonBlocking();
        }

        // delete a measure id and its associated samples and stats
        public void deleteMeasurement(int meas_id, EventHandler<DataGotEventArgs> callback = null, int timeout_msec = 2000)
        {
            string meas_id_str;
            meas_id_str = " WHERE id=" + meas_id.ToString();
            // Three blocking deletes run in this order: the measure row, its samples, then its
            // stats. Each one runs regardless of how the previous one ended, and the same callback
            // is attached to all three operations.
            QueryOp new_op = new QueryOp("DELETE FROM " + MEASURES_TABLE + meas_id_str,
                timeout_msec, _comms, typeof(Int32), callback);
            new_op.RunBlocking();
            meas_id_str = " WHERE " + MEASURE_ID + "=" + meas_id.ToString();

            new_op = new QueryOp("DELETE FROM " + SAMPLES_TABLE + meas_id_str, timeout_msec, _comms, typeof(Int32), callback);
            new_op.RunBlocking();

            new_op = new QueryOp("DELETE FROM " + MEASURE_STATS + meas_id_str, timeout_msec, _comms, typeof(Int32), callback);
            new_op.RunBlocking();

        }
        // delete a snapshot (NOT SAMPLES RELATED TO IT)
        public void deleteSnapshot(string id, EventHandler<DataGotEventArgs> callback = null, int timeout_msec = 2000)
        {
            // A non-numeric id becomes NULL, so the DELETE then matches nothing.
            string meas_id_str = " WHERE id=" + SqlInteger(id);

            QueryOp new_op = new QueryOp("DELETE FROM " + SNAPSHOTS_TABLE + meas_id_str, timeout_msec, _comms, typeof(Int32), callback);
            new_op.RunBlocking();
        }

        // we will read for the probe serial by the id of it
        public void GetProbeSerial(string id, EventHandler<DataGotEventArgs> callback, int timeout_msec = 2000)
        {
            string where_str = " WHERE id=" + SqlInteger(id);
            QueryOp new_op = new QueryOp("SELECT serial FROM " + PROBES_TABLE + where_str + " LIMIT 1", timeout_msec, _comms, typeof(string), callback);
            new_op.RunNonBlocking();
        }
        // we will read the GPS sample for this id
        public void GetGPSSamplebyId(int id, EventHandler<DataGotEventArgs> callback, int timeout_msec = 2000)
        {
            string where_str = " WHERE id=" + id.ToString();
            QueryOp new_op = new QueryOp("SELECT * FROM " + GPS_SAMPLES_TABLE + where_str,
                timeout_msec, _comms, typeof(DataTable), callback);
            new_op.RunNonBlocking();
        }
        // we will read the last avg section for this id
        public void GetLastAvgSamplesbyId(long id, EventHandler<DataGotEventArgs> callback, int timeout_msec = 2000)
        {
            string where_str = " WHERE id=" + id.ToString();
            // Selects the single sample row whose own id matches and returns only its t_avg, f and
            // meas_id columns.
            QueryOp new_op = new QueryOp("SELECT " + SAMPLES_TABLE + ".t_avg," + SAMPLES_TABLE + ".f, " +
                SAMPLES_TABLE + ".meas_id FROM " + SAMPLES_TABLE + where_str,
                timeout_msec, _comms, typeof(DataTable), callback);
            new_op.RunNonBlocking();
        }


        // returns up to 'limit' samples of a measure with id greater than offset
        public void GetSamples(int meas_id, string offset, EventHandler<DataGotEventArgs> callback, int timeout_msec = 2000, int limit = 0)
        {

            // A limit of 0 means one page of limit_rows_measures rows, for example 40 on the fiber
            // link.
            if (limit == 0)
            {
                limit = limit_rows_measures;
            }
            string where_str = " WHERE " + SAMPLES_TABLE + "." + MEASURE_ID + "=" + meas_id.ToString();
            // Key-set paging: only ids above offset, in ascending order, so passing the last id
            // received as the next offset walks through the whole measurement. For example, offset
            // "120" with limit 40 returns the next 40 samples after id 120. A non-numeric offset
            // becomes NULL and selects nothing.
            where_str = where_str + " AND " + SAMPLES_TABLE + ".id>" + SqlInteger(offset);
            QueryOp new_op = new QueryOp("SELECT " + SAMPLES_TABLE + ".*," + GPS_SAMPLES_TABLE + ".la," + GPS_SAMPLES_TABLE + ".lo," +
                GPS_SAMPLES_TABLE + ".h," + GPS_SAMPLES_TABLE + ".pdop" + " FROM " + SAMPLES_TABLE +
                " LEFT JOIN " + GPS_SAMPLES_TABLE + " ON " + GPS_SAMPLES_TABLE + ".id=" + SAMPLES_TABLE + ".gps_id" + where_str +
                " ORDER BY " + SAMPLES_TABLE + ".id LIMIT 0," + limit.ToString(), timeout_msec, _comms, typeof(DataTable), callback);
            new_op.RunNonBlocking();
        }

        public void GetCountSamples(int meas_id, EventHandler<DataGotEventArgs> callback, int timeout_msec = 15000)
        {
            // Without a callback no query is sent.
            if (callback != null)
            {
                string where_str = " WHERE " + MEASURE_ID + "=" + meas_id.ToString();
                // min comes from a subquery; with a single max() aggregate, SQLite takes the bare
                // columns id, f, t_avg and meas_id from the row holding that max, so they describe
                // the measurement's last sample.
                QueryOp new_op = new QueryOp("SELECT (SELECT min(id) FROM " + SAMPLES_TABLE + where_str + ") as min, " +
                    "max(id) as max,id, f, t_avg, meas_id  FROM " + SAMPLES_TABLE + where_str + ";",
                    timeout_msec, _comms, typeof(DataTable), callback);
                new_op.RunNonBlocking();
            }
        }
        // calls back asking database, returns an int
        public void GetInt(string query, EventHandler<DataGotEventArgs> callback, int timeout_msec = 2000)
        {
            // GetInt, GetDataTable, GetString and GetDatetime differ only in the result type given
            // to QueryOp; each does nothing when the query or the callback is null.
            if (query != null && callback != null)
            {
                QueryOp new_op = new QueryOp(query, timeout_msec, _comms, typeof(Int32), callback);
                new_op.RunNonBlocking();
            }
        }
        // Blocking version
        public bool GetIntBlocking(string query, out Int32 result, int timeout_msec = 2000)
        {
            // On a false return, result is -1 when the query failed or returned no rows, but 0
            // when int.TryParse ran and failed, because TryParse writes 0.
            result = -1;
            bool got = false;

            if (query != null)
            {

                QueryOp new_op = new QueryOp(query, timeout_msec, _comms);
                QueryOpEventArgs temp = new_op.RunBlocking();

                // The reply columns are expected as strings. The cast throws if the value is not
                // a string; an empty table returns false.
                if (temp.is_success && temp.data.Rows.Count > 0 && int.TryParse((string)temp.data.Rows[0][0], out result))
                {
                    got = true;
                }
            }
            return got;
        }
        public void GetDataTable(string query, EventHandler<DataGotEventArgs> callback, int timeout_msec = 2000)
        {
            if (query != null && callback != null)
            {
                QueryOp new_op = new QueryOp(query, timeout_msec, _comms, typeof(DataTable), callback);
                new_op.RunNonBlocking();
            }
        }
        // calls back with string answer
        public void GetString(string query, EventHandler<DataGotEventArgs> callback, int timeout_msec = 2000)
        {
            if (query != null && callback != null)
            {
                QueryOp new_op = new QueryOp(query, timeout_msec, _comms, typeof(String), callback);
                new_op.RunNonBlocking();
            }
        }
        // calls back with Datetime answer
        public void GetDatetime(string query, EventHandler<DataGotEventArgs> callback, int timeout_msec = 2000)
        {
            if (query != null && callback != null)
            {
                QueryOp new_op = new QueryOp(query, timeout_msec, _comms, typeof(DateTime), callback);
                new_op.RunNonBlocking();
            }
        }

        #endregion

        #region Blocking Low level interface

        /// <summary>
        /// blocking call, will exit when got data or no more time
        /// </summary>
        /// <param name="query">a query to DB (sqlite)</param>
        /// <param name="result">the result table, null if error</param>
        /// <param name="timeout_msec">milliseconds before exit</param>
        /// <returns>true if got data, false if errors/timeout/not connected</returns>
        public bool RunQueryBlocking(string query, ref DataTable result, int timeout_msec = 3000)
        {
            Reply answer = null;
            bool ret = false;
            // Sends a CommandQuery and waits; result is assigned only when the reply is a
            // ReplyQuery, otherwise the caller's table is left as it was.
            if (_comms.DoTransactionBlocking(new CommandQuery(query, timeout_msec), ref answer))
            {
                ReplyQuery reply;
                if (answer.GetTypedResult<ReplyQuery>(out reply))
                {
                    result = reply.result_table;
                    ret = true;
                }
            }
            return ret;
        }
        #endregion

        public void ReportMeasureConfChanged(EventHandler<DeviceOperationEventArgs> on_complete_callback = null)
        {
            // Sends the notification command with a 3000 ms timeout; no local state changes.
            RunOperationNonBlocking(new CommandReportMeasureConfChanged(3000), null, on_complete_callback);
        }
        /// <summary>
        /// non blocking, will validate units changing command
        /// </summary>
        /// <param name="units">the desired units</param>
        /// <param name="callback">call back delegate</param>
        /// <param name="timeout_msec">timeout</param>
        public void SetUnitE(int units, EventHandler<DataGotEventArgs> callback = null, int timeout_msec = 2000)
        {
            // The units value is written as a number into the data_display_unit_E setting of Conf.
            QueryOp new_op = new QueryOp("UPDATE Conf SET setting=" + units.ToString() + " where param='data_display_unit_E';", timeout_msec, _comms, typeof(Int32), callback);
            new_op.RunNonBlocking();
        }
        public void SetUnitH(Physics.FieldUnits.Units units, EventHandler<DataGotEventArgs> callback = null, int timeout_msec = 2000)
        {
            // Units are written as a number, like SetUnitE, since the setting is read back as one.
            string query = "UPDATE " + CONFIG_TABLE + " SET setting=" + ((int)units).ToString() + " where param=\"data_display_unit_H\";";
            QueryOp new_op = new QueryOp(query, timeout_msec, _comms, typeof(Int32), callback);
            new_op.RunNonBlocking();
        }
        [Obsolete("Duplicated method, use Disk.DeleteAllMeasurements() - not all deleted data is in the database")]
        public void DeleteAllMeasurements(EventHandler<DeviceOperationEventArgs> on_complete_callback = null, int timeout = 5000 * 60)
        {
            // The default timeout is 5000 * 60 = 300000 ms, five minutes.
            RunOperationNonBlocking(new CommandDeleteAllMeasurements(timeout),null, on_complete_callback);
        }

        #region private stuff - US

        // keeps only a valid integer in a query, anything else matches no rows
        private static string SqlInteger(string value)
        {
            // NumberStyles.Integer accepts surrounding spaces and a leading sign, so " 42 " gives
            // "42" and "-7" gives "-7", while "4a" or null give "NULL". Since column=NULL is never
            // true in SQL, a bad value makes the WHERE clause select nothing.
            long number;
            if (long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number))
            {
                return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return "NULL";
        }

        // update the db stats depending on connection state
        void UserData_ConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            // will get new db stats
            if (event_args.conn_status == ConnectionEventArgs.Status.Disconnected)
            {
                _size_update_timer.Enabled = false; // we will resume refresh after reconnect
                // Clears the cached facts and raises DataUpdated so listeners see empty values at
                // once.
                DiscardDbData();
            }
            else
            {
                _size_update_timer.Enabled = true;
            }
            // Runs after both branches; DiscardDbData inside it raises DataUpdated a second time
            // before the StatsCount query goes out.
            LoadDbData();
        }
        private void DiscardDbData()
        {
            // Resets to the unknown state: MinValue dates, size 0, empty version text and schema
            // version 0, which makes GetMeasures read db_version again.
            _db_creation_date = DateTime.MinValue;
            _db_size_time = DateTime.MinValue;
            _db_size = 0;
            _sqlite_version = String.Empty;
            _db_version = 0;
            RaiseDataUpdatedEvent();
        }
        /// <summary>
        /// Request the Database creation date and database size      
        /// </summary>
        private void LoadDbData()
        {
            // Clearing first means listeners see empty values until OnDbCreationRetrieved fills
            // them in.
            DiscardDbData();

            // Asynchronous; the rest of the loading happens in OnDbCreationRetrieved.
            RunQuery("SELECT * FROM StatsCount", new EventHandler<QueryOpEventArgs>(OnDbCreationRetrieved));

        }

        // process answers from Db request
        private void OnDbCreationRetrieved(object sender, QueryOpEventArgs args)
        {

            Reply answer = null;

            bool created_date_got = false;
            bool db_size_read = false;
            bool sqlite_version_read = false;

            // The creation date is first_updated of the system_init row, matched
            // case-insensitively, and the loop stops at the first such row. A failed cast inside
            // the loop is swallowed, which leaves the date at MinValue.
            if (args.is_success)
            {
                if (args.data.Rows.Count > 0)
                {
                    try
                    {
                        for (int i = 0; i < args.data.Rows.Count; i++)
                        {
                            if (string.Compare((string)args.data.Rows[i]["concept"], "system_init", true) == 0)
                            {
                                if (!DateTime.TryParse((string)args.data.Rows[i]["first_updated"], out _db_creation_date))
                                {
                                    _db_creation_date = DateTime.MinValue;
                                }
                                else
                                {
                                    created_date_got = true;
                                }
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {/// ignore errors
                    }
                }
            }

            // File size and SQLite version are fetched blocking even when the StatsCount query
            // failed, so each fact loads on its own; the callback waits with timeouts of 7000 and
            // 3000 ms.
            if (_comms.DoTransactionBlocking(new CommandFileInfo(DB_FILE, 7000), ref answer))
            {
                ReplyFileInfo r;
                if (answer.GetTypedResult<ReplyFileInfo>(out r))
                {
                    // Assigned through the property, so db_size_updated_time is stamped as well.
                    db_size = r.file_size;
                    db_size_read = true;
                }
            }
            DataTable dt = null;
            if (RunQueryBlocking("SELECT sqlite_version() AS SQLiteVersion", ref dt))
            {
                if (dt.Rows.Count > 0)
                {
                    _sqlite_version = (string)dt.Rows[0][0];
                    sqlite_version_read = true;
                }
            }
            // Listeners are notified and polling starts if at least one fact was read; if none
            // was, the timer keeps the state the connection handler gave it.
            if (created_date_got || db_size_read || sqlite_version_read)
            {
                RaiseDataUpdatedEvent();
                _size_update_timer.Enabled = true;
            }
        }
        // event handler for timer - will update db size after some delay
        private void OnUpdateDatabaseData(object source, ElapsedEventArgs e)
        {
            Reply answer = null;

            // Runs on the timer's thread every 181 s while enabled; DataUpdated is raised only
            // when the size differs from the cached one.
            if (_comms.DoTransactionBlocking(new CommandFileInfo(DB_FILE, 7000), ref answer))
            {
                ReplyFileInfo r;
                if (answer.GetTypedResult<ReplyFileInfo>(out r))
                {
                    if (r.file_size != _db_size)
                    {
                        db_size = r.file_size;
                        RaiseDataUpdatedEvent();
                    }
                }
            }
        }

        // make a query that will return the amount of rows in the table
        private int countRowsBlocking(string table)
        {
            DataTable result = null;
            string query;
            // The count arrives as a string in the first cell; 0 is returned when the query fails
            // or yields no rows.
            query = "SELECT count(*) as rows FROM " + table;
            if (RunQueryBlocking(query, ref result))
            {
                if (result.Rows.Count > 0)
                {
                    return Int32.Parse((string)result.Rows[0][0]);
                }
            }
            return 0;
        }

        // progress of backgroundworker
        // 1 - select count(id)... for query progressbar basis
        // 2 - query progressively each table with offset
        void BckGetQuery(object sender, DoWorkEventArgs e)
        {


            // offset holds the lowest id read so far, and each page's rows are merged into
            // total_dt.
            Int32 offset = 0;
            Int32 timeout = 3000;
            DataTable dt_single = null;
            DataTable total_dt = null;
            int total_rows = 0;
            object temp = null;
            string table = string.Empty;
            string query = string.Empty;
            string where_str = string.Empty;
            EventHandler<BackGroundDataGotEventArgs> callback = null;
            // When not connected nothing is queried, and the callback gets null after progress
            // 100.
            if (comms.is_connected)
            {
                Dictionary<string, object> args = (Dictionary<string, object>)e.Argument;
                if (args.TryGetValue(TABLE, out temp))
                {
                    table = (string)temp;
                }
                if (args.TryGetValue(TIMEOUT, out temp))
                {
                    timeout = (int)temp;
                }
                if (args.TryGetValue(GUI_CALLBACK_STR, out temp))
                {
                    callback = (EventHandler<BackGroundDataGotEventArgs>)temp;
                }


                (sender as BackgroundWorker).ReportProgress(0);
                // get total count to calculate progress
                total_rows = countRowsBlocking(table);
                // The row count only sets the number of pages and the progress percentage; the
                // paging itself is driven by offset.
                if (total_rows > 0)
                {

                    offset = 0;
                    // Pages = total_rows / limit rounded up. For example, 100 rows at 40 per page
                    // give i = 0, 40, 80: three pages reporting progress 0, 40 and 80, followed by
                    // the final 100.
                    for (int i = 0; i < total_rows; i = i + limit_rows_measures)
                    {
                        (sender as BackgroundWorker).ReportProgress(Math.Min(100, i * 100 / total_rows));

                        // Pages run newest first (id DESC), so each later page asks for ids below
                        // the lowest id seen so far. The Measures form qualifies id because the
                        // joined tables also have an id column.
                        if (offset > 0)
                        {
                            if (String.Compare(table, MEASURES_TABLE, false) != 0)
                            {
                                where_str = "WHERE id <" + offset.ToString() + " ";
                            }
                            else
                            {
                                where_str = "WHERE " + MEASURES_TABLE + ".id <" + offset.ToString() + " ";

                            }
                        }
                        //!!!CHANGE, optimiesed query for the measurements table
                        if (string.Compare(table, MEASURES_TABLE, false) == 0)
                        {
                            // From schema version 8, the MeasureStats columns are joined in as
                            // well; older schemas get only the probe serial, version and class.
                            if (_db_version >= 8)
                            {
                                query = "SELECT " + MEASURES_TABLE + ".*," + PROBES_TABLE + ".serial as probe, " + PROBES_TABLE + ".version as probeV, " +
                                    PROBES_TABLE + ".class as probeC, " + MEASURE_STATS + ".* FROM " + MEASURES_TABLE +
                                    " LEFT JOIN " + PROBES_TABLE + " ON " + PROBES_TABLE + ".id=" + MEASURES_TABLE + ".probe_id" +
                                    " LEFT JOIN " + MEASURE_STATS + " ON " + MEASURE_STATS + "." + MEASURE_ID + "=" + MEASURES_TABLE + ".id " + where_str +
                                    "ORDER BY " + MEASURES_TABLE + ".id DESC LIMIT " + limit_rows_measures.ToString();
                            }
                            else
                            {
                                 query = "SELECT " + MEASURES_TABLE + ".*," + PROBES_TABLE + ".serial as probe, " + PROBES_TABLE + ".version as probeV, " +
                                    PROBES_TABLE + ".class as probeC " +
                                    " FROM " + MEASURES_TABLE +
                                    " LEFT JOIN " + PROBES_TABLE + " ON " + PROBES_TABLE + ".id=" + MEASURES_TABLE + ".probe_id " + where_str +
                                    "ORDER BY " + MEASURES_TABLE + ".id DESC LIMIT " + limit_rows_measures.ToString();
                                
                            }

                        }
                        else
                        {
                            // Every other table gets a plain SELECT * with the same newest-first
                            // paging.
                            query = "SELECT * FROM " + table + " as " + table + " " + where_str +
                            "ORDER BY " + table + ".id DESC LIMIT " + limit_rows_measures.ToString();
                        }

                        // A page that fails is not merged; the rows gathered so far are kept.
                        if (RunQueryBlocking(query, ref dt_single, timeout))
                        {
                            if (total_dt == null)
                            {
                                total_dt = dt_single;
                            }
                            else
                            {
                                // Merge adds the new page's rows to the accumulated table.
                                total_dt.Merge(dt_single);
                            }

                        }
                        try
                        {
                            // The next offset is the first column of the page's last row, which is
                            // its lowest id given the DESC order; for Measures this relies on
                            // Measures.id being the first selected column. Parse errors, including
                            // a null dt_single before any page succeeds, are swallowed and leave
                            // offset unchanged.
                            offset = Int32.Parse(dt_single.Rows[dt_single.Rows.Count - 1][0].ToString());
                        }
                        catch
                        {/* ignore error */}
                    }
                }
            }
            (sender as BackgroundWorker).ReportProgress(100);
            // Called once, on the worker thread, with all merged rows, or with null when nothing
            // was read.
            if (callback != null) // last call with null DataTable
            {
                if (total_dt == null)
                {
                    callback(this, new BackGroundDataGotEventArgs((DataTable)null));
                }
                else
                {
                    callback(this, new BackGroundDataGotEventArgs(total_dt));
                }
            }
        }
        #endregion
    }
}
