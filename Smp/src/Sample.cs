/*
 * Represents one sample row from the Samples table; Measure.GetSamples builds one for each row it
 * pages in. The constructor requires all thirteen numeric columns to parse with the shared number
 * format before it marks the sample valid. rms_is_valid and peak_is_valid then check that the
 * stored magnitudes agree with the stored vector components.
 */
using System;
using System.Data;
using System.Globalization;
using Smp;
using Utils;


namespace Smp
{
    public class Sample
    {
        /// <summary>
        /// The number of decimals used when the magnitudes are compared with the components in
        /// rms_is_valid and peak_is_valid.
        /// </summary>
        private const int NUM_DECIMALS_FOR_FLOAT_COMPARISON = 2;

        /// <summary>
        /// False by default. It becomes true only after every column has parsed.
        /// </summary>
        private bool _is_valid;
        public bool is_valid
        {
            get { return _is_valid; }
        }

        public Int64 id
        {
            get { return _id; }
        }

        public Int64 meas_id
        {
            get { return _meas_id; }
        }

        public float x
        {
            get { return _x; }
        }

        public float y
        {
            get { return _y; }
        }

        public float z
        {
            get { return _z; }
        }

        public Int64 gps_id
        {
            get { return _gps_id; }
        }

        public float t          // samples t goes to unit specified by the measure
        {
            get { return _t; }
        }

        public float t_avg
        {
            get { return _t_avg; }
        }

        public float f
        {
            get { return _f; }
        }

        public float t_p
        {
            get { return _t_p; }
        }

        public float px
        {
            get { return _px; }
        }

        public float py
        {
            get { return _py; }
        }

        public float pz
        {
            get { return _pz; }
        }

        public bool rms_is_valid
        {
            get
            {
                // A negative t, such as the -1 default, fails the check right away.
                bool t_pos_def = this.t >= 0;
                // The squares are summed in float before the widening to double. For example, x=3,
                // y=4 and z=0 give a magnitude of 5, which t must match at 2 decimals.
                bool t_is_valid = MathUtils.DoublesMatchToDecimalRounded((double)this.t, Math.Sqrt((double)(this.x * this.x + this.y * this.y + this.z * this.z)), NUM_DECIMALS_FOR_FLOAT_COMPARISON);
                return this.is_valid && t_pos_def && t_is_valid;                
            }
            // calc if x, y, z is not too different

        }

        public bool peak_is_valid
        {
            get
            {
                // Uses the same rule as rms_is_valid, applied to t_p and the px, py and pz
                // components. t_avg and f are not checked anywhere.
                return this.is_valid &&
                       (this.t_p >= 0) &&
                       (MathUtils.DoublesMatchToDecimalRounded((double)this.t_p,
                                                              Math.Sqrt((double)(this.px * this.px + this.py * this.py + this.pz * this.pz)), 
                                                              NUM_DECIMALS_FOR_FLOAT_COMPARISON));
            }
        }



        // working data:
        // possibility of breaking numbers with a space point where in some regions it is a comma:
        // string with ids as returned by db cannot be parsed with this character
        private Int64 _id          = -1;
        /// <summary>
        /// -1 defaults stay for fields the &amp;&amp; chain never reached. A field whose parse
        /// failed holds 0.
        /// </summary>
        private Int64 _meas_id     = -1;
        private float _x           = -1;
        private float _y           = -1;
        private float _z           = -1;
        private Int64 _gps_id      = -1;
        private float _t           = -1;
        private float _t_avg       = -1;
        private float _f           = -1;
        private float _t_p         = -1;
        private float _px          = -1;
        private float _py          = -1;
        private float _pz          = -1;

        /// <summary>
        /// Shared by every numeric column below, including the ids.
        /// </summary>
        protected NumberFormatInfo _number_format = new NumberFormatInfo()
                                                    {
                                                        NumberGroupSeparator = "."
                                                    };

        /// <summary>
        /// Constructor from db based on a row of a table. Expects a row with the field names specified below!!
        /// </summary>
        /// <param name="db_row"></param>
        public Sample(DataRow db_row)
        {
            // get db info:
            try
            {
                // parse answers:
                if (db_row.ItemArray.Length >= 13 &&
                    Int64.TryParse((string)db_row["id"], NumberStyles.Number, _number_format, out _id) &&
                    Int64.TryParse((string)db_row["meas_id"], NumberStyles.Number, _number_format, out _meas_id) &&
                    float.TryParse((string)db_row["x"], NumberStyles.Number, _number_format, out _x) &&
                    float.TryParse((string)db_row["y"], NumberStyles.Number, _number_format, out _y) &&
                    float.TryParse((string)db_row["z"], NumberStyles.Number, _number_format, out _z) &&
                    Int64.TryParse((string)db_row["gps_id"], NumberStyles.Number, _number_format, out _gps_id) &&
                    float.TryParse((string)db_row["t"], NumberStyles.Number, _number_format, out _t) &&
                    float.TryParse((string)db_row["t_avg"], NumberStyles.Number, _number_format, out _t_avg) &&
                    float.TryParse((string)db_row["f"], NumberStyles.Number, _number_format, out _f) &&
                    float.TryParse((string)db_row["t_p"], NumberStyles.Number, _number_format, out _t_p) &&
                    float.TryParse((string)db_row["px"], NumberStyles.Number, _number_format, out _px) &&
                    float.TryParse((string)db_row["py"], NumberStyles.Number, _number_format, out _py) &&
                    float.TryParse((string)db_row["pz"], NumberStyles.Number, _number_format, out _pz))
                {
                    // Reached only with at least 13 columns and every parse succeeding, because
                    // the && chain stops at the first failure.
                    this._is_valid = true;
                }
                // Traces both short rows and failed parses. Exceptions skip this and are reported
                // in the catch instead.
                if (!_is_valid) { DebugUtils.Trace("Invalid sample found"); }
            }
            catch(Exception e)
            {
                // A non-string cell such as DBNull throws on the cast. It is reported, and the
                // sample stays invalid.
                ExceptionUtils.ReportProblem(e);
                this._is_valid = false;
            }
        }
    }
}
