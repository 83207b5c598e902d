/*
 * Loads one measurement record and its samples from the device database. GetFromId runs a blocking
 * query on the Measures table for one id and builds a Measure from the single row that comes back.
 * The DataRow constructor converts each text column into a typed read-only field, and it sets
 * is_valid only when the row has enough columns and no cast throws. GetSamples then uses the
 * measure's id and the Communications object kept by the constructor to page through the Samples
 * table 50 rows at a time, building one Sample per row. Paging stops on an empty page, an invalid
 * sample, a failed query or when the overall time budget runs out.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using Smp;
using Physics;
using ProbeSpecs;

namespace Smp
{
    public class Measure
    {
        public const int NUM_DECIMALS_FOR_FLOAT_COMPARISON = 2;

        public Int64 id 
        {
            get { return _id; }
        }

        /// <summary>
        /// The column is stored as an int, and any nonzero value reads as true, so a stored 2 also
        /// gives true.
        /// </summary>
        public bool gps_on 
        {
            get { return _gps_on == 0 ? false : true; }
        }

        public string name 
        {
            get { return _name; }
        }

        public DateTime date_time 
        {
            get { return _date_time; }
        }

        public int avg_interval_sec 
        {
            get { return _avg_interval_sec; }
        }

        public Probes.AvgType avg_type 
        {
            get { return _avg_type; }
        }

        public float log_interval_sec 
        {
            get { return _log_interval_sec; }
        }

        public Probes.DataType data_type 
        {
            get { return _data_type; }
        }

        public EmData.Field field 
        {
            get { return _field; }
        }

        public int wait_before_start_sec 
        {
            get { return _wait_before_start_sec; }
        }

        public Limit.Id ref_limit_id 
        {
            get { return _ref_limit_id; }
        }

        public FieldUnits.Units unit 
        {
            get { return _unit; }
        }

        public int probe_id 
        {
            get { return _probe_id; }
        }

        public int filter 
        {
            get { return _filter; }
        }

        public int span 
        {
            get { return _span; }
        }

        public bool is_max_hold 
        {
            get { return _is_max_hold == 0 ? false : true; }
        }

        public int gain_mode 
        {
            get { return _gain_mode; }
        }

        public int gain_value 
        {
            get { return _gain_value; }
        }

        public Int64 correction_freq 
        {
            get { return _correction_freq; }
        }

        public Probes.SamplingMode sampling_mode 
        {
            get { return _sampling_mode; }
        }

        public bool sw_ref_limit_use_low 
        {
            get { return _sw_ref_limit_use_low == 0 ? false : true; }
        }

        public float sw_ref_limit_rms_default_unit 
        {
            get { return _sw_ref_limit_rms_default_unit; }
        }

        public float sw_ref_limit_peak_default_unit 
        {
            get { return _sw_ref_limit_peak_default_unit; }
        }

        public bool correction_on 
        {
            get { return _correction_on == 0 ? false : true; }
        }

        public bool is_fast_rms 
        {
            get { return _is_fast_rms == 0 ? false : true; }
        }

        private bool _is_valid;
        /// <summary>
        /// False by default. It becomes true only when the constructor gets through every column
        /// without an exception.
        /// </summary>
        public bool is_valid
        {
            get { return _is_valid; }
        }

        /// <summary>
        /// Blocking function
        /// </summary>
        /// <param name="id"></param>
        /// <param name="comms"></param>
        /// <param name="measure"></param>
        /// <returns></returns>
        public static bool GetFromId(Int64 id, Communications comms, out Measure measure)
        {
            // Stays false unless exactly one row comes back and that row builds a valid Measure.
            bool is_ok = false;

            // get the data we are asking for from device:
            QueryOp op = new QueryOp("SELECT * FROM Measures WHERE id = " + id.ToString(), 4000, comms);

            // Waits on the calling thread until the query answers or the time budget ends.
            QueryOpEventArgs answer = op.RunBlocking();

            // seek answer:
            if (answer.is_success && answer.data.Rows.Count == 1)
            {
                // fill measure:
                measure = new Measure(comms, answer.data.Rows[0]);
                // The measure is still handed out when it is not valid, so a caller can get false
                // together with a non-null measure.
                is_ok = measure.is_valid;
            }
            else
            {
                // Null is returned only when the query fails or returns zero rows or more than one
                // row.
                measure = null;
            }

            return is_ok;
        }

        // working data:
        // possibility of breaking numbers with a space point where in some regions it is a comma:
        // string with ids as returned by db cannot be parsed with this character
        protected NumberFormatInfo _number_format = new NumberFormatInfo()
                                                    {
                                                        NumberGroupSeparator = "."
                                                    };

        // declare return variables with null or some undesirable values:
        private Int64         _id                             = -1;
        /// <summary>
        /// Flags are kept as the integers read from the database, and the bool properties above
        /// convert them.
        /// </summary>
        private int           _gps_on                         = 0;
        private string        _name                           = string.Empty;
        /// <summary>
        /// DateTime.TryParse also yields MinValue when it fails, so an unparsable date looks the
        /// same as a missing one.
        /// </summary>
        private DateTime      _date_time                      = DateTime.MinValue;
        private int           _avg_interval_sec               = -1;
        private Probes.AvgType _avg_type;
        private float         _log_interval_sec               = -1f;
        private  Probes.DataType      _data_type                      = Probes.DataType.FieldStrenght; //3
        private EmData.Field  _field;
        private int           _wait_before_start_sec          = -1;
        /// <summary>
        /// These defaults last only until the constructor passes the column-count check, because
        /// every field is then overwritten.
        /// </summary>
        private Limit.Id      _ref_limit_id                   = Limit.Id.ProbeMax; // 59
        private FieldUnits.Units   _unit;
        private int           _probe_id                       = -1;
        private int           _filter                         =  0;
        private int           _span                           =  0;
        private int           _is_max_hold                    =  0;
        private int           _gain_mode                      =  0;
        private int           _gain_value                     =  0;
        private Int64         _correction_freq                = 0;
        private Probes.SamplingMode _sampling_mode;
        private int           _sw_ref_limit_use_low           =  0;
        private float         _sw_ref_limit_rms_default_unit  = 0;
        private float         _sw_ref_limit_peak_default_unit = 0;
        private int           _correction_on                  =  0;
        private int           _is_fast_rms                    =  0;
        /// <summary>
        /// Kept so that GetSamples can run its queries over the same connection that loaded this
        /// measure.
        /// </summary>
        private Communications _comms                           = null;

        /// <summary>
        /// Constructor from db based on a row of a table. Expects a row with the field names specified below!!
        /// </summary>
        /// <param name="comms"></param>
        /// <param name="db_row"></param>
        public Measure(Communications comms, DataRow db_row)
        {
            // These temporaries hold the raw integers because enum fields cannot be passed
            // directly as out int arguments.
            Int32 temp_avg_type                     = -1;
            Int32 temp_data_type                    = -1, 
                           temp_field               = -1;
            Int32 temp_ref_limit_id                 = -1, temp_unit               = -1;
            Int32 temp_sampling_mode                = -1;

            // The connection is stored before the try block, so it is set even when parsing
            // throws.
            _comms = comms;

            // get db info:
            try
            {
                // A row with 25 columns covers the 25 columns read below. A shorter row skips all
                // parsing, leaves the defaults in place and keeps is_valid false.
                if (db_row.ItemArray.Length >= 25)
                {
                    // When a TryParse fails it writes 0, which replaces the -1 default, and
                    // is_valid still becomes true. A column that is not a string, such as DBNull,
                    // throws on the cast and lands in the catch.
                    long.TryParse((string)db_row["id"], NumberStyles.Number, _number_format, out this._id);
                    // The flag columns gps, is_max_hold, sw_ref_limit_use_low, correction_on and
                    // is_fast_rms use the default integer style and the current culture rather
                    // than _number_format.
                    int.TryParse((string)db_row["gps"], out this._gps_on);
                    DateTime.TryParse((string)db_row["date_time"], out this._date_time);
                    int.TryParse((string)db_row["avg_interval_sec"], NumberStyles.Number, _number_format, out this._avg_interval_sec);
                    int.TryParse((string)db_row["avg_type"], NumberStyles.Number, _number_format, out temp_avg_type);
                    float.TryParse((string)db_row["log_interval_sec"], NumberStyles.Number, _number_format, out this._log_interval_sec);
                    int.TryParse((string)db_row["data_type"], NumberStyles.Number, _number_format, out temp_data_type);
                    int.TryParse((string)db_row["field"], NumberStyles.Number, _number_format, out temp_field);
                    int.TryParse((string)db_row["wait_before_start_sec"], NumberStyles.Number, _number_format, out this._wait_before_start_sec);
                    int.TryParse((string)db_row["ref_limit_id"], NumberStyles.Number, _number_format, out temp_ref_limit_id);
                    // The database column unit_id fills the unit field.
                    int.TryParse((string)db_row["unit_id"], NumberStyles.Number, _number_format, out temp_unit);
                    int.TryParse((string)db_row["probe_id"], NumberStyles.Number, _number_format, out this._probe_id);
                    int.TryParse((string)db_row["filter"], NumberStyles.Number, _number_format, out this._filter);
                    int.TryParse((string)db_row["span"], NumberStyles.Number, _number_format, out this._span);
                    int.TryParse((string)db_row["is_max_hold"], out this._is_max_hold);
                    int.TryParse((string)db_row["gain_mode"], NumberStyles.Number, _number_format, out this._gain_mode);
                    int.TryParse((string)db_row["gain_value"], NumberStyles.Number, _number_format, out this._gain_value);
                    Int64.TryParse((string)db_row["correction_freq"], NumberStyles.Number, _number_format, out this._correction_freq);
                    int.TryParse((string)db_row["sampling_mode"], NumberStyles.Number, _number_format, out temp_sampling_mode);
                    int.TryParse((string)db_row["sw_ref_limit_use_low"], out this._sw_ref_limit_use_low);
                    // The column names differ from the field names: sw_ref_limit_value fills the
                    // rms field and sw_ref_limit_inst_val fills the peak field.
                    float.TryParse((string)db_row["sw_ref_limit_value"], NumberStyles.Number, _number_format, out this._sw_ref_limit_rms_default_unit);
                    float.TryParse((string)db_row["sw_ref_limit_inst_val"], NumberStyles.Number, _number_format, out this._sw_ref_limit_peak_default_unit);
                    int.TryParse((string)db_row["correction_on"], out this._correction_on);
                    int.TryParse((string)db_row["is_fast_rms"], out this._is_fast_rms);
                    // The name is taken by a direct cast with no parsing, so a non-string value
                    // throws into the catch.
                    this._name = (string)db_row["name"];

                    // The enum casts accept any integer, including values the enums do not define.
                    // A failed parse gives 0, not -1.
                    this._avg_type = (Probes.AvgType)temp_avg_type;
                    this._data_type = (Probes.DataType)temp_data_type;
                    this._field = (EmData.Field)temp_field;
                    this._ref_limit_id = (Limit.Id)temp_ref_limit_id;
                    this._unit = (FieldUnits.Units)temp_unit;
                    this._sampling_mode = (Probes.SamplingMode)temp_sampling_mode;

                    this._is_valid = true;
                }
            }
            catch
            {
                // Fields parsed before the exception keep their parsed values. Only the validity
                // flag marks the row as unusable.
                this._is_valid = false;
            }
        }


        /// <summary>
        /// Blocking call. Retrieves all samples of the measure, 50 at a time, sorted by increasing id.
        /// </summary>
        /// <param name="samples"></param>
        /// <param name="timeout_msec"></param>
        /// <returns></returns>
        public bool GetSamples(out List<Smp.Sample> samples, int timeout_msec = 60000)
        {
            // Failure starts out true, so an invalid measure or a timeout of zero or less returns
            // false with an empty list.
            bool failure                    = true;
            int idx_in_db                   = 0;
            DateTime now                    = DateTime.Now;
            // Each query gets only the time left in the overall budget, not the full timeout
            // again.
            int remaining_msecs             = timeout_msec;
            QueryOpEventArgs answer;
            
            samples = new List<Sample>();

            // cannot check for thread id, since gui thread can call this in raw reports.
            if (this.is_valid && (timeout_msec > 0))
            {
                // seek the samples:
                do
                {
                    // The offset grows by the rows received. For example, 120 samples give pages
                    // at offsets 0 (50 rows), 50 (50), 100 (20) and 120 (0 rows), and the empty
                    // fourth page ends the loop.
                    QueryOp op = new QueryOp("SELECT * FROM Samples WHERE meas_id = " + this.id.ToString() + " " +
                                                "ORDER BY id ASC LIMIT " + idx_in_db.ToString()+ "," + 50.ToString()   // first number = offset in db, second number = number of rows
                                                , remaining_msecs, this._comms);

                    answer = op.RunBlocking();

                    if (answer.is_success)
                    {
                        // Cleared for each successful page, so only the rows on the current page
                        // can set it again.
                        failure = false;

                        // answer ok, parse samples and add them to list:
                        for (int row = 0; (!failure && row < answer.data.Rows.Count); row++)
                        {
                            Sample new_sample = new Sample(answer.data.Rows[row]);

                            // exit if problems where encountered:
                            if (new_sample.is_valid)
                            {
                                // add to container:
                                samples.Add(new_sample);
                            }
                            else
                            {
                                // Stops the row loop. Samples added earlier stay in the list, yet
                                // the method returns false.
                                failure = true;
                            }
                        } // for
                        // Advances by the number of rows actually returned, so a short last page
                        // still moves the offset correctly.
                        idx_in_db += answer.data.Rows.Count;
                    }
                    else
                    {
                        // timeout or something else:
                        failure = true;
                    }

                    // Measured from the start of the call, so time spent parsing also counts
                    // against the budget.
                    remaining_msecs = (int)(timeout_msec - (DateTime.Now - now).TotalMilliseconds);
                }
                while (!failure && (answer.data.Rows.Count > 0) && (remaining_msecs > 0));
                // repeat until error or the query returns no more items or until timeout.

                if (remaining_msecs < 0)
                {
                    // timeout occurred!
                    samples = new List<Sample>();
                    // On a timeout, any partial list is replaced by an empty one, so callers never
                    // get an incomplete set marked as a failure-free timeout.
                    failure = true;
                }
            }

            // True only when the last page ended the loop without failure and without using up the
            // budget.
            return !failure;
        }
    }
}
