/*
 * Represents one probe record from the Probes table. GetFromId runs a blocking query for a single
 * id and passes the one returned row to the DataRow constructor. The constructor parses each
 * column into temporaries, copies them into the read-only properties, and sets is_valid last.
 */
using System;
using System.Data;
using System.Globalization;
using Smp;
using ProbeSpecs;


namespace Smp
{
    public class ProbeData
    {
        /// <summary>
        /// The setters are protected, so values come only from the constructor or from derived
        /// classes.
        /// </summary>
        public Int64 id { get; protected set; }
        public string serial { get; protected set; }
        public DateTime date_last_seen { get; protected set; }
        public DateTime date_first_seen { get; protected set; }
        public int connection_count { get; protected set; }
        public int measure_count { get; protected set; }
        public int connected_time_sec { get; protected set; }
        public Probes.ProbeType type {get; protected set;}
        public int probe_profile_id {get; protected set;}
        public int version {get; protected set;}
        public int pclass { get; protected set; }
        /// <summary>
        /// False by default. It becomes true only after every property has been assigned from a
        /// row.
        /// </summary>
        private bool _is_valid;
        public bool is_valid
        {
            get { return _is_valid; }
        }

        /// <summary>
        /// Blocking function
        /// </summary>
        /// <param name="id"></param>
        /// <param name="comms"></param>
        /// <param name="probe_data"></param>
        /// <returns></returns>
        public static bool GetFromId(Int64 id, Communications comms, out ProbeData probe_data)
        {
            // Stays false unless exactly one row comes back and it builds a valid object.
            bool is_ok = false;

            // get the data we are asking for from comms:
            QueryOp op = new QueryOp("SELECT * FROM Probes WHERE id = " + id.ToString(), 4000, comms);

            QueryOpEventArgs answer = op.RunBlocking();

            // seek answer:
            if (answer.is_success && answer.data.Rows.Count == 1)
            {
                // fill probe_data:
                probe_data = new ProbeData(answer.data.Rows[0]);
                // An invalid object is still returned, so false can come with a non-null
                // probe_data.
                is_ok = probe_data.is_valid;
            }
            else
            {
                // Null only when the query fails or does not return exactly one row.
                probe_data = null;
            }

            return is_ok;
        }

        // possibility of breaking numbers with a space point where in some regions it is a comma:
        // string with ids as returned by db cannot be parsed with this character
        protected NumberFormatInfo _number_format = new NumberFormatInfo()
                                                    {
                                                        NumberGroupSeparator = "."
                                                    };

        public ProbeData(DataRow db_row)
        {
            // get db info:
            try
            {
                // The eleven columns read below need at least 11 items. A shorter row leaves every
                // property at its type default and is_valid false.
                if (db_row.ItemArray.Length >= 11)
                {
                    Int64 temp_id;
                    DateTime temp_date_last_seen, temp_date_first_seen;
                    int temp_connection_count, temp_measure_count, temp_connected_time_sec;
                    int temp_type, temp_probe_profile_id, temp_version, temp_pclass;

                    // parse db info:
                    Int64.TryParse((string)db_row["id"], NumberStyles.Number, _number_format, out temp_id);
                    // Dates use the default date parsing and the current culture. A failure gives
                    // DateTime.MinValue.
                    DateTime.TryParse((string)db_row["date_last_seen"], out temp_date_last_seen);
                    DateTime.TryParse((string)db_row["date_first_seen"], out temp_date_first_seen);
                    int.TryParse((string)db_row["connection_count"], NumberStyles.Number, _number_format, out temp_connection_count);
                    int.TryParse((string)db_row["measure_count"], NumberStyles.Number, _number_format, out temp_measure_count);
                    int.TryParse((string)db_row["connected_time_sec"], NumberStyles.Number, _number_format, out temp_connected_time_sec);
                    int.TryParse((string)db_row["type"], NumberStyles.Number, _number_format, out temp_type);
                    int.TryParse((string)db_row["probe_profile_id"], NumberStyles.Number, _number_format, out temp_probe_profile_id);
                    int.TryParse((string)db_row["version"], NumberStyles.Number, _number_format, out temp_version);
                    int.TryParse((string)db_row["class"], NumberStyles.Number, _number_format, out temp_pclass);

                    // set the private variables:
                    id = temp_id;
                    // The first step that can throw after the id is assigned. If this cast fails,
                    // id is already set but the later properties are not.
                    serial = (string)db_row["serial"];
                    date_last_seen = temp_date_last_seen;
                    date_first_seen = temp_date_first_seen;
                    connection_count = temp_connection_count;
                    measure_count = temp_measure_count;
                    connected_time_sec = temp_connected_time_sec;
                    // Any integer is accepted as a ProbeType. A failed parse gives 0.
                    type = (Probes.ProbeType)temp_type;
                    probe_profile_id = temp_probe_profile_id;
                    version = temp_version;
                    pclass = temp_pclass;

                    // Set even when some TryParse calls failed and wrote 0, because only
                    // exceptions and short rows prevent it.
                    _is_valid = true;
                }
            }
            catch
            {
                // Reached on a cast failure, such as a DBNull cell. Properties assigned before the
                // throw keep their values.
                _is_valid = false;
            }
        }
    }
}
