/*
 * Holds summary statistics for one measure and offers three blocking ways to get them. It can read
 * the stored row from the MeasureStats table, ask the device through a CommandGetMeasureStats
 * operation, or compute the figures from aggregate queries over Samples and GpsSamples. Each path
 * ends in one of three constructors. Only the DataRow constructor can leave data_is_valid false
 * through parsing; the other two set it true without checking. The properties rms_is_valid,
 * peak_is_valid, gps_data_is_valid and sample_count_is_valid then test whether the numbers are
 * consistent with each other, using -1 to mark absent ids and values.
 */
using System;
using System.Data;
using System.Globalization;
using Smp;
using Smp2Commands;
using ProbeSpecs;
using Utils;


namespace Smp
{
    public class MeasureStats
    {
        public long stat_id 
        {
            get { return _stat_id; }
        }

        public long meas_id 
        {
            get { return _meas_id; }
        }

        public float rms_max 
        {
            get { return _rms_max; }
        }

        public float rms_min 
        {
            get { return _rms_min; }
        }

        public float rms_avg_max 
        {
            get { return _rms_avg_max; }
        }

        public float p_max 
        {
            get { return _p_max; }
        }

        public float p_min 
        {
            get { return _p_min; }
        }

        public float limit_instant_max_pc 
        {
            get { return _limit_instant_max_pc; }
        }

        public Int64 gps_count 
        {
            get { return _gps_count; }
        }

        public Int64 gps_lowest_id 
        {
            get { return _gps_lowest_id; }
        }

        public Int64 gps_best_sample_id 
        {
            get { return _gps_best_sample_id; }
        }

        public Int64 sample_count 
        {
            get { return _sample_count; }
        }

        public Int64 sample_lowest_id 
        {
            get { return _sample_lowest_id; }
        }

        /// <summary>
        /// Returns true if the max and min values are those of a complete statistic done
        /// on all the samples of the measure.
        /// False if the min and max were calculated on a subset of the samples and only
        /// returned as such because no previous values were present.
        /// </summary>
        public bool extrema_are_exact 
        {
            // Only the explicit-values constructor sets this. The DataRow and reply constructors
            // leave the field default of true.
            get { return _extrema_are_exact; }
        }

        /// <summary>
        /// Written only by the constructors, and never changed afterwards.
        /// </summary>
        private bool _data_is_valid;
        public bool data_is_valid
        {
            get
            {
                return _data_is_valid;
            }
        }

        public bool rms_is_valid
        {
            get
            {
                // Requires 0 <= rms_min <= rms_avg_max <= rms_max. For example, 1, 2 and 3 pass,
                // while the -1 defaults fail the rms_min >= 0 test.
                return this.data_is_valid &&
                       this.rms_min >= 0 && this.rms_avg_max >= this.rms_min && this.rms_max >= this.rms_avg_max;
            }
        }

        public bool peak_is_valid
        {
            get
            {
                // Requires 0 <= p_min <= p_max, and valid parsed data as well.
                return this.data_is_valid &&
                       this.p_min >= 0 && this.p_max >= this.p_min;
            }
        }

        public bool gps_data_is_valid
        {
            // Accepts either no GPS data (count 0 with both ids negative, as CalculateWithQuerys
            // sets them) or a positive count with both ids positive. The default count of -1 fails
            // both branches. This check does not look at data_is_valid.
            get
            {
                // either (0 and 0) or gps_count > 0:
                return ((this.gps_count == 0) && (this.gps_lowest_id < 0) && (this.gps_best_sample_id < 0)) ||
                        ((this.gps_count > 0) && (this.gps_lowest_id > 0) && (this.gps_best_sample_id > 0));
            }
        }

        public bool sample_count_is_valid
        {
            // Same pattern as the GPS check: zero samples with a negative lowest id, or a positive
            // count with a positive id. The defaults of -1 fail both.
            get
            {
                // either (0 and 0) or sample_count > 0:
                return ((this.sample_count == 0) && (this.sample_lowest_id < 0)) ||
                        ((this.sample_count > 0) && (this.sample_lowest_id > 0));
            }
        }


        /// <summary>
        /// Blocking function
        /// </summary>
        /// <param name="measure_id"></param>
        /// <param name="comms"></param>
        /// <param name="stats"></param>
        /// <returns></returns>
        public static bool GetFromDbById(Int64 measure_id, Communications comms, out MeasureStats stats)
        {
            // explicit initialization:
            bool failure = true;
            // Stays null unless exactly one stored statistics row is found.
            stats = null;

            // get the data we are asking for from device:
            QueryOp op = new QueryOp("SELECT * FROM MeasureStats WHERE meas_id = " + measure_id.ToString(), 10000, comms);

            // Blocks for up to the 10000 ms budget given above.
            QueryOpEventArgs answer = op.RunBlocking();

            // seek answer:
            if (answer.is_success && answer.data.Rows.Count == 1)
            {
                // fill stats:
                stats = new MeasureStats(answer.data.Rows[0]);
                // The stats object is returned even when its row failed to parse. The result is
                // then false but stats is not null.
                failure = !stats.data_is_valid;
            }

            return !failure;
        }
        
        
        /// <summary>
        /// Calls for the command to retrieve and parse the stats from the device.
        /// Blocking!
        /// </summary>
        /// <param name="measure_id"></param>
        /// <param name="comms"></param>
        /// <param name="stats"></param>
        /// <param name="timeout_msec"></param>
        /// <returns></returns>
        public static bool GetFromCommandByIdBlocking(Int64 measure_id, Communications comms, out MeasureStats stats, int timeout_msec = 60000)
        {
            // Stays false unless the answer can be read as a ReplyGetMeasureStats.
            bool is_ok = false;

            // get the command object:
            DeviceOperation op = new DeviceOperation(new CommandGetMeasureStats(measure_id, timeout_msec), comms);

            // execute it:
            DeviceOperationEventArgs e = op.RunBlocking();
            ReplyGetMeasureStats reply;
            // Fails when the operation's answer cannot be obtained as a ReplyGetMeasureStats.
            if(e.answer.GetTypedResult<ReplyGetMeasureStats>(out reply))
            {
                // create instance:
                stats = new MeasureStats(reply);
                // The reply constructor always sets data_is_valid, so this is true whenever a
                // typed reply came back.
                is_ok = stats.data_is_valid;
            }
            else
            {
                // comms problem:
                stats = null;
            }

            return is_ok;
        }

        /// <summary>
        /// Calculates the stats with querys.
        /// Blocking.
        /// </summary>
        /// <param name="measure"></param>
        /// <param name="probe_data"></param>
        /// <param name="comms"></param>
        /// <param name="stats"></param>
        /// <returns></returns>
        public static bool CalculateWithQuerys(Measure measure, ProbeData probe_data, Communications comms, out MeasureStats stats)
        {
            // Set only at the end, once all aggregate values have parsed.
            bool is_ok = false;

            // results from db queries:
            Int64 sample_count;
            Int64 lowest_sample;
            float rms_max;
            float rms_min;
            float rms_avg_max;
            float p_max;
            float p_min;
            // The GPS variables start at the same "no GPS" values that the reset below writes
            // back: a count of 0 and ids of -1.
            Int64 gps_max_id      = -1;
            Int64 gps_min_id      = -1;
            Int64 gps_best_sample = -1;
            Int64 num_gps         = 0;
            bool is_exact       = false;
            // Stays -1 unless the peak reference is positive. Otherwise it equals rms_max * rms
            // reference / peak reference; for example, 10 * 20 / 40 = 5.
            float pc_max_from_stat = -1;

            // cannot check for thread id, since gui thread can call this in raw reports.
            stats = null;
            // When the measure or probe data is missing or invalid, no query runs and the method
            // returns false with stats null.
            if (measure != null && measure.is_valid && probe_data != null && probe_data.is_valid)
            {
                // max and min are on samples, lowest id is on samples:
                QueryOp stats_op = new QueryOp("SELECT " +
                                            "COUNT(*) AS sample_count, " +
                                            "MIN(id) AS sample_lowest_id, " +
                                            "MAX(t) AS rms_max, " +
                                            "MIN(t) AS rms_min, " +
                                            "MAX(t_avg) AS rms_avg_max, " +
                                            "MAX(t_p) AS p_max, " +
                                            "MIN(t_p) AS p_min, " +
                                            "MAX(gps_id) AS gps_max_id " +
                                            "FROM Samples WHERE meas_id = " + measure.id.ToString(), 10000, comms);
                // One row of aggregates over all samples of the measure. MAX(gps_id) here includes
                // samples whose gps_id is 0.
                QueryOpEventArgs stats_answer = stats_op.RunBlocking();

                // Excludes gps_id 0, so the minimum is the lowest nonzero reference, while the
                // maximum above comes from all rows.
                QueryOp gps_min_op = new QueryOp("SELECT MIN(gps_id) AS gps_min_id FROM Samples WHERE gps_id != 0 AND meas_id = " + measure.id.ToString(), 10000, comms);
                QueryOpEventArgs gps_min_answer = gps_min_op.RunBlocking();

                
                // do not care for failure of finding min gps_id. set to 0 in that case
                try
                {
                    // seek answer:
                    if (!gps_min_answer.is_success || gps_min_answer.data.Rows.Count < 1 ||
                        !Int64.TryParse((string)gps_min_answer.data.Rows[0]["gps_min_id"], NumberStyles.Number, _number_format, out gps_min_id))
                    {
                        // A failed or empty answer falls back to 0, so the GpsSamples range below
                        // then starts at id 0.
                        gps_min_id = 0;
                    }
                }
                catch
                {
                    // An exception while reading the minimum, such as a non-string cell, takes the
                    // same 0 fallback and does not abort the statistics.
                    gps_min_id = 0;
                }

                // if it has parsed this far all values where parsed correctly:
                if (stats_answer.is_success && stats_answer.data.Rows.Count == 1 &&
                    Int64.TryParse((string)stats_answer.data.Rows[0]["sample_count"], NumberStyles.Number, _number_format, out sample_count) &&
                    Int64.TryParse((string)stats_answer.data.Rows[0]["sample_lowest_id"], NumberStyles.Number, _number_format, out lowest_sample) &&
                    float.TryParse((string)stats_answer.data.Rows[0]["rms_max"], NumberStyles.Number, _number_format, out rms_max) &&
                    float.TryParse((string)stats_answer.data.Rows[0]["rms_min"], NumberStyles.Number, _number_format, out rms_min) &&
                    float.TryParse((string)stats_answer.data.Rows[0]["rms_avg_max"], NumberStyles.Number, _number_format, out rms_avg_max) &&
                    float.TryParse((string)stats_answer.data.Rows[0]["p_max"], NumberStyles.Number, _number_format, out p_max) &&
                    float.TryParse((string)stats_answer.data.Rows[0]["p_min"], NumberStyles.Number, _number_format, out p_min) &&
                    Int64.TryParse((string)stats_answer.data.Rows[0]["gps_max_id"], NumberStyles.Number, _number_format, out gps_max_id))
                {
                    // now get the gps datapoint and min count:
                    try
                    {
                        // Reached only when every aggregate parsed. It counts GpsSamples rows with
                        // ids in the inclusive range from gps_min_id to gps_max_id; with the
                        // fallback of 0 and a maximum of 40, that is ids 0 through 40.
                        QueryOp gps_count_op = new QueryOp("SELECT COUNT(*) AS gps_count FROM GpsSamples WHERE id >= " + gps_min_id.ToString() +
                                                     " AND id <= " + gps_max_id.ToString(), 10000, comms);
                        QueryOpEventArgs gps_count_answer = gps_count_op.RunBlocking();

                        // if it has parsed this far all values where parsed correctly:
                        if (gps_count_answer.is_success && gps_count_answer.data.Rows.Count == 1 &&
                            Int64.TryParse((string)gps_count_answer.data.Rows[0]["gps_count"], out num_gps) &&
                            num_gps > 0)
                        {
                            // we have at least 1 gps datapoints, find best one:
                            QueryOp gps_best_op = new QueryOp("SELECT id FROM GpsSamples " +
                                                        "WHERE pdop = (SELECT MIN(pdop) AS min_pdop FROM GpsSamples " +
                                                        "WHERE id >=" + gps_min_id.ToString() + " AND id <= " + gps_max_id.ToString() + ") " +
                                                        "AND id >=" + gps_min_id.ToString() + " AND id <= " + gps_max_id.ToString() + " LIMIT 1",
                                                        10000, comms);
                            // Picks the first row in the range that has the lowest pdop. LIMIT 1
                            // settles ties.
                            QueryOpEventArgs gps_best_answer = gps_best_op.RunBlocking();

                            if (gps_best_answer.is_success && gps_best_answer.data.Rows.Count > 0)
                            {
                                // If the id does not parse, gps_best_sample becomes 0 while
                                // is_exact is still set true.
                                Int64.TryParse((string)gps_best_answer.data.Rows[0]["id"], out gps_best_sample);
                                is_exact = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is reported and then swallowed. Since is_exact is still
                        // false, the reset below clears the GPS values.
                        ExceptionUtils.ReportProblem(e);
                    }

                    // if gps number is 0, set variables to help understanding gps stats:
                    if (!is_exact || num_gps <= 0)
                    {
                        // These values match the first branch of gps_data_is_valid, so "no GPS"
                        // remains a consistent state.
                        num_gps = 0;
                        gps_min_id = -1;
                        gps_max_id = -1;
                        gps_best_sample = -1;
                    }

                    // calculate temporary peak_component_max_pc from swefa and hwqa, see EQK_PROBE_Overload_Protection_R01.doc:
                    if (measure.sw_ref_limit_peak_default_unit > 0.0f)
                    {
                        // pc = t_instant_max * swref_hwqa / swref_swfa,
                        // where swref_hwqa = t_rms_max, swref_swfa = t_peak_max:
                        pc_max_from_stat = rms_max * measure.sw_ref_limit_rms_default_unit / measure.sw_ref_limit_peak_default_unit;
                    }

                    // The final flag is true only when the measure's log interval equals the probe
                    // type's sampling period exactly, with no tolerance. The computed gps_max_id
                    // is not stored, and stat_id stays -1.
                    stats = new MeasureStats(measure.id, rms_max, rms_min, rms_avg_max, p_max, p_min, pc_max_from_stat,
                                             num_gps, gps_min_id, gps_best_sample, sample_count, lowest_sample,
                                             (measure.log_interval_sec == Probes.GetSamplingPeriod_s(probe_data.type)));
                    // The explicit-values constructor sets this to true, so the result is true
                    // whenever this line is reached.
                    is_ok = stats._data_is_valid;
                }
            }

            // False on any guard failure, failed aggregate query or parse failure, and in those
            // cases stats is null.
            return is_ok;
        }

        // working data:
        protected static NumberFormatInfo _number_format = new NumberFormatInfo()
                                                    {
                                                        NumberGroupSeparator = "."
                                                    };

        // declare return variables with impossible values:
        private Int64 _stat_id                 = -1;
        /// <summary>
        /// -1 marks a value as absent. The consistency checks above reject it for counts and
        /// minimums.
        /// </summary>
        private Int64 _meas_id                 = -1;
        private float _rms_max                 = -1;
        private float _rms_min                 = -1;
        private float _rms_avg_max             = -1;
        private float _p_max                   = -1;
        private float _p_min                   = -1;
        private float _limit_instant_max_pc    = -1;
        private Int64 _gps_count               = -1;
        private Int64 _gps_lowest_id           = -1;
        private Int64 _gps_best_sample_id      = -1;
        private Int64 _sample_count            = -1;
        private Int64 _sample_lowest_id        = -1;
        /// <summary>
        /// Defaults to true. Only CalculateWithQuerys, through the explicit constructor, can make
        /// it false.
        /// </summary>
        private bool _extrema_are_exact      = true;

        /// <summary>
        /// Constructor from db based on a row of a table. Expects a row with the field names specified below!!
        /// </summary>
        /// <param name="db_row"></param>
        public MeasureStats(DataRow db_row)
        {
            // get db info:
            try
            {
                // parse answers:
                if (db_row.ItemArray.Length == 13 &&
                    Int64.TryParse((string)db_row["meas_id"], NumberStyles.Number, _number_format, out _meas_id) &&
                    Int64.TryParse((string)db_row["stat_id"], NumberStyles.Number, _number_format, out _stat_id) &&
                    float.TryParse((string)db_row["rms_max"], NumberStyles.Number, _number_format, out _rms_max) &&
                    float.TryParse((string)db_row["rms_min"], NumberStyles.Number, _number_format, out _rms_min) &&
                    float.TryParse((string)db_row["rms_avg_max"], NumberStyles.Number, _number_format, out _rms_avg_max) &&
                    float.TryParse((string)db_row["p_max"], NumberStyles.Number, _number_format, out _p_max) &&
                    float.TryParse((string)db_row["p_min"], NumberStyles.Number, _number_format, out _p_min) &&
                    float.TryParse((string)db_row["limit_instant_max_pc"], NumberStyles.Number, _number_format, out _limit_instant_max_pc) &&
                    Int64.TryParse((string)db_row["gps_count"], NumberStyles.Number, _number_format, out _gps_count) &&
                    Int64.TryParse((string)db_row["gps_lowest_id"], NumberStyles.Number, _number_format, out _gps_lowest_id) &&
                    Int64.TryParse((string)db_row["gps_best_sample_id"], NumberStyles.Number, _number_format, out _gps_best_sample_id) &&
                    Int64.TryParse((string)db_row["sample_count"], NumberStyles.Number, _number_format, out _sample_count) &&
                    Int64.TryParse((string)db_row["sample_lowest_id"], NumberStyles.Number, _number_format, out _sample_lowest_id))
                {
                    // Requires exactly 13 columns and a successful parse for each one. The &&
                    // chain stops at the first failure, so the failing field is left at 0, later
                    // fields keep -1, and validity stays false.
                    _data_is_valid = true;
                }
            }
            catch(Exception e)
            {
                // Exceptions from casts such as DBNull to string are reported and then leave the
                // object marked invalid.
                ExceptionUtils.ReportProblem(e);
                this._data_is_valid = false;
            }
        }

        /// <summary>
        /// Constructor from the command that returns the statistics.
        /// </summary>
        /// <param name="reply"></param>
        public MeasureStats(ReplyGetMeasureStats reply)
        {
            // stat_id is not set here and stays -1. extrema_are_exact keeps its default of true.
            _meas_id                    = reply.measure_id;
            _rms_max                    = reply.rms_max;
            _rms_min                    = reply.rms_min;
            _rms_avg_max                = reply.rms_avg_max;
            _p_max                      = reply.peak_max;
            _p_min                      = reply.peak_min;
            _limit_instant_max_pc       = reply.limit_instant_max_pc;
            _gps_count                  = reply.gps_num_samples;
            _gps_lowest_id              = reply.gps_lowest_entry_id;
            _gps_best_sample_id         = reply.gps_best_entry_id;
            _sample_count               = reply.samples_count;
            _sample_lowest_id           = reply.samples_lowest_entry_id;

            // No range checks are made here; the *_is_valid properties judge the values.
            _data_is_valid = true;
        }

        /// <summary>
        /// Constructor from explicit values.
        /// </summary>
        /// <param name="measure_id"></param>
        /// <param name="rms_max"></param>
        /// <param name="rms_min"></param>
        /// <param name="rms_avg_max"></param>
        /// <param name="p_max"></param>
        /// <param name="p_min"></param>
        /// <param name="limit_instant_max_pc"></param>
        /// <param name="gps_count"></param>
        /// <param name="gps_lowest_id"></param>
        /// <param name="gps_best_sample_id"></param>
        /// <param name="sample_count"></param>
        /// <param name="sample_lowest_id"></param>
        /// <param name="extrema_are_exact"></param>
        public MeasureStats(Int64 measure_id, float rms_max, float rms_min, float rms_avg_max,
                            float p_max, float p_min, float limit_instant_max_pc,
                            Int64 gps_count, Int64 gps_lowest_id, Int64 gps_best_sample_id,
                            Int64 sample_count, Int64 sample_lowest_id, bool extrema_are_exact)
        {
            // -1 because these values were computed, not read from a stored statistics row.
            this._stat_id                   = -1;
            this._meas_id                   = measure_id;
            this._rms_max                   = rms_max;
            this._rms_min                   = rms_min;
            this._rms_avg_max               = rms_avg_max;
            this._p_max                     = p_max;
            this._p_min                     = p_min;
            this._limit_instant_max_pc      = limit_instant_max_pc;
            this._gps_count                 = gps_count;
            this._gps_lowest_id             = gps_lowest_id;
            this._gps_best_sample_id        = gps_best_sample_id;
            this._sample_count              = sample_count;
            this._sample_lowest_id          = sample_lowest_id;
            this._extrema_are_exact         = extrema_are_exact;

            // Marked valid without checks; rms_is_valid, peak_is_valid and the other properties
            // test consistency.
            this._data_is_valid = true;
        }
    }
}
