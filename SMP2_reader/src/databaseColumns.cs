using System.Windows.Forms;

namespace SMP2_reader {
    /// <summary>
    /// Holds only name constants; the instance constructor adds nothing.
    /// </summary>
    class DatabaseColumns {
        /// <summary>
        /// default constructor
        /// </summary>
        public DatabaseColumns() {

        }
        
        /// <summary>
        /// The column of the database that exist for
        /// for all KIND OF MEASURES
        /// </summary>
        public struct MeasuresColumnName {
            public const string name = "name";
            public const string date_time = "date_time";
            public const string is_max_hold = "is_max_hold";
            public const string gain_value = "gain_value";
            public const string correction_freq = "correction_freq";
            public const string sampling_mode = "sampling_mode";
            public const string data_type = "data_type";
            public const string frequencies = "frequencies";
            public const string avg_type = "avg_type";
            public const string probe = "probe";
            /// <summary>
            /// Shortened stored names; the readable constant names map to them.
            /// </summary>
            public const string probe_version = "probeV";
            public const string probe_class = "probeC";
            /// <summary>
            /// The stored column name differs from the constant's name; the constant's name can
            /// change, but the string value has to stay as it is.
            /// </summary>
            public const string sw_ref_limit_use_low = "sw_ref_limiy_use_low";
            public const string sw_ref_limit_value = "sw_ref_limit_value";
            public const string sw_ref_level_unit = "sw_ref_level_unit";
            public const string sw_ref_limit_value_converted = "sw_ref_limit_value_converted";
            public const string sw_ref_limit_inst_val_converted = "sw_ref_limit_inst_val_converted";
            public const string correction_on = "correction_on";
            public const string is_fast_rms = "is_fast_rms";
            public const string sample_count = "sample_count";
            public const string rms_max = "rms_max";
            public const string rms_min = "rms_min";
            public const string rms_avg_max = "rms_avg_max";
            public const string peak_max = "p_max";
            public const string peak_min = "p_min";
            public const string gps_best_sample_id = "gps_best_sample_id";
            public const string sample_lowest_id="sample_lowest_id";
            public const string gps_count = "gps_count";
            public const string fieldType = "field_type";
            public const string log_interval_sec = "log_interval_sec";
        };

        /// <summary>
        /// the column of the database that exist for each samples
        /// </summary>
        public struct SamplesColumnName {
            public const string point = "point";
            public const string id = "id";
            /// <summary>
            /// Sample columns use very short stored names. Only the string values are tied to the
            /// file; the constant names are free to change.
            /// </summary>
            public const string field = "t";
            public const string peak = "t_p";
            public const string peak_x = "px";
            public const string peak_y = "py";
            public const string peak_z = "pz";
            public const string average = "t_avg";
            public const string field_x = "x";
            public const string field_y = "y";
            public const string field_z = "z";
            public const string height = "h";
            public const string dateTime = "date";
            /// <summary>
            /// Text form, degrees and minutes followed by a hemisphere letter, e.g. 4901.4593N
            /// means 49 degrees 01.4593 minutes north.
            /// </summary>
            public const string latitude = "la"; //store a string value like "4901.4593N"
            public const string longitude = "lo"; //store a string value like "00207.7350E"
            /// <summary>
            /// Numeric form of the same position; the sign carries the hemisphere, so -207.73... is
            /// the "W" counterpart of 00207.7350.
            /// </summary>
            public const string latitudeDouble = "laDouble"; //store a double value like 4901.45950739809 (version <= v1.2)
            public const string longitudeDouble = "loDouble"; //store a double value like -207.7349079984062 (version <= v1.2)
            public const string precision = "pdop";
            public const string frequency = "f"; //used to report frequency with CSV and raster
            public const string unit = "unit"; //used to report unit with CSV and raster
            public const string FFT = "FFT"; //used for FFT report
        }
    }
}
