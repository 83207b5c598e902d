using System;
using System.Data;


namespace Smp
{
    /// <summary>
    /// Class holding a snapshot in database.
    /// </summary>
    public class Snapshot
    {
        /// <summary>
        /// Defaults to false, so a row that fails the checks below leaves the snapshot invalid
        /// without an exception.
        /// </summary>
        private bool _data_is_valid;



        /// <summary>
        /// Id of the snapshot in db.
        /// </summary>
        public Int64 id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// If the snapshot is part of a sample, it has a reference to it.
        /// </summary>
        public Int64 sample_id
        {
            get
            {
                return _sample_id;
            }
        }

        /// <summary>
        /// Date when taken.
        /// </summary>
        public DateTime date_taken
        {
            get
            {
                return _date_taken;
            }
        }

        /// <summary>
        /// File name where screenshot is stored.
        /// </summary>
        public string file_name
        {
            get
            {
                return _file_name;
            }
        }

        /// <summary>
        /// Returned true if the internal data got constructed correctly.
        /// </summary>
        public bool data_is_valid
        {
            get
            {
                return _data_is_valid;
            }
        }



        // working data:
        // initialize return variables to undesirable values
        private long _id                = -1;
        /// <summary>
        /// MaxValue and -1 mark values that were never filled from the database.
        /// </summary>
        private DateTime _date_taken    = DateTime.MaxValue;
        private long _sample_id         = -1;
        private string _file_name       = string.Empty;



        /// <summary>
        /// Constructor given a row from a table!
        /// </summary>
        /// <param name="db_row"></param>
        public Snapshot(DataRow db_row)
        {
            // get db info:
            try                
            {
                // id and sample_id are parsed straight into the fields, so a later failing check
                // can leave them partly filled while data_is_valid stays false.
                DateTime temp_date_taken;

                // seek answer:
                if (db_row.ItemArray.Length >= 4 &&
                    Int64.TryParse((string)db_row["id"], out this._id) &&
                    Int64.TryParse((string)db_row["sample_id"], out this._sample_id) &&
                    DateTime.TryParse((string)db_row["date_taken"], out temp_date_taken) && 
                    (string)db_row["file_name"] != string.Empty)
                {
                    // Only reached when all four columns parsed and the file name is not empty, so
                    // a valid snapshot always has a file name.
                    this._date_taken = temp_date_taken;
                    this._file_name = (string)db_row["file_name"];
                    this._data_is_valid = true;
                }
            }
            catch
            {
                // A cast that throws, such as DBNull in a column, ends here and keeps the default
                // values for anything not yet parsed.
                this._data_is_valid = false;
            }
        }
    }
}
