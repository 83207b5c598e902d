/*
 * Runs a query command against the device and delivers the result either as a table or as a single
 * converted value. A non-blocking run attaches an internal completion handler that raises
 * OnQueryComplete. When an expected type and a data subscriber are both present, the handler tries
 * to turn a one-row, one-column result into a long, int, string or DateTime. If that fails, it
 * falls back to the whole table. Two event-args classes carry typed results, with is_* flags
 * telling which field holds the value.
 */
using System;
using System.Data;
using ProbeSpecs;
using Smp2Commands;
using Utils;

namespace Smp
{
    /// <summary>
    /// Each constructor sets exactly one is_* flag and its matching field; the others keep their
    /// defaults.
    /// </summary>
    public class BackGroundDataGotEventArgs : EventArgs
    {
        public int result_int;
        public bool is_int;
        public bool is_string;
        public bool is_datetime;
        public DataTable result_DataTable;
        public bool is_datatable;
        public string result_string = string.Empty;
        public DateTime result_datetime = DateTime.MinValue;
        public BackGroundDataGotEventArgs(int result) { is_int = true; result_int = result; }
        public BackGroundDataGotEventArgs(DataTable result) { is_datatable = true; result_DataTable = result; }
        public BackGroundDataGotEventArgs(string result) { is_string = true; result_string = result; }
        public BackGroundDataGotEventArgs(DateTime result) { is_datetime = true; result_datetime = result; }
    }

    /// <summary>
    /// Each typed constructor chains to the reply-only one, then sets the one flag that names which
    /// result field is filled.
    /// </summary>
    public class DataGotEventArgs : QueryOpEventArgs
    {
        public int result_int;
        public bool is_int;
        public bool is_string;
        public bool is_datetime;
        public DataTable result_DataTable;
        public bool is_datatable;
        public long result_long;
        public bool is_long;
        public string result_string = string.Empty;
        public DateTime result_datetime = DateTime.MinValue;
        public DataGotEventArgs(DeviceOperationEventArgs dev_args)
            : base(dev_args)
        {
            is_success = false;
        }
        public DataGotEventArgs(DeviceOperationEventArgs dev_args, long result) : this(dev_args) { is_long = true; result_long = result; }
        public DataGotEventArgs(DeviceOperationEventArgs dev_args, int result) : this(dev_args) { is_int = true; result_int = result; }
        public DataGotEventArgs(DeviceOperationEventArgs dev_args, DataTable result) : this(dev_args) { is_datatable = true; result_DataTable = result; }
        public DataGotEventArgs(DeviceOperationEventArgs dev_args, string result) : this(dev_args) { is_string = true; result_string = result; }
        public DataGotEventArgs(DeviceOperationEventArgs dev_args, DateTime result) : this(dev_args) { is_datetime = true; result_datetime = result; }
    }
    

    public class QueryOp : DeviceOperation
    {
        private Type _expected_return_type;
        public event EventHandler<QueryOpEventArgs> OnQueryComplete;
        public event EventHandler<DataGotEventArgs> OnDataGotComplete;

        public QueryOp(string query, int timeout_msec, Communications comms)
            : base(new CommandQuery(query, timeout_msec), comms)
        {
        }

        /// <summary>
        /// A null callback adds no handler; a result-type conversion is only tried when an expected
        /// type is given.
        /// </summary>
        public QueryOp(string query, int timeout_msec, Communications comms, Type expected_return_type, EventHandler<DataGotEventArgs> callback = null)
            : this(query, timeout_msec, comms)
        {
            _expected_return_type = expected_return_type;
            OnDataGotComplete += callback;
        }

        /// <summary>
        /// Because this hides rather than overrides the base method, a call through a
        /// DeviceOperation reference skips the query handler and raises no query events.
        /// </summary>
        public new void RunNonBlocking()
        {
            OnOperationComplete += new EventHandler<DeviceOperationEventArgs>(QueryOperation_OnOperationComplete);
            base.RunNonBlocking();
        }

        /// <summary>
        /// Bypasses the operation events and talks to the communications layer directly; on failure
        /// or a null answer it wraps an empty Reply, which the args constructor marks as
        /// unsuccessful.
        /// </summary>
        public new QueryOpEventArgs RunBlocking()
        {
            QueryOpEventArgs ret;
            if (_comms.DoTransactionBlocking(_cmd, ref _answer) && _answer != null)
            {
                ret = new QueryOpEventArgs(_answer);
            }
            else
            {
                ret = new QueryOpEventArgs(new Reply());
            }
            return ret;
        }

        /// <summary>
        /// OnQueryComplete always fires first; the typed DataGot event fires afterwards only when
        /// it has subscribers and an expected type was set.
        /// </summary>
        private void QueryOperation_OnOperationComplete(object sender, DeviceOperationEventArgs dev_op)
        {
            QueryOpEventArgs args = new QueryOpEventArgs(dev_op);
            OnQueryComplete.SafeInvoke(this, args);
            EventHandler<DataGotEventArgs> evt = OnDataGotComplete;
            if (evt != null && _expected_return_type != null)
            {
                bool converted = false;
                // Conversion is tried only for a single cell; for example, two rows always go to
                // the table fallback.
                if (args.is_success && args.data.Rows.Count == 1 && args.data.Rows[0].ItemArray.Length == 1)
                {
                    if (_expected_return_type == typeof(long))
                    {
                        long temp_long;
                        // The int, long and DateTime parses use the current culture.
                        if (long.TryParse((string)(args.data.Rows[0][0]), out temp_long))
                        {
                            evt(this, new DataGotEventArgs(dev_op, temp_long));
                            converted = true;
                        }
                    }
                    else if (_expected_return_type == typeof(int))
                    {
                        int temp_int;
                        if (int.TryParse((string)(args.data.Rows[0][0]), out temp_int))
                        {
                            evt(this, new DataGotEventArgs(dev_op, temp_int));
                            converted = true;
                        }
                    }
                    else if (_expected_return_type == typeof(string))
                    {
                        evt(this, new DataGotEventArgs(dev_op, (string)args.data.Rows[0][0]));
                        converted = true;
                    }
                    else
                    {
                        DateTime temp_dt;
                        if (_expected_return_type == typeof(DateTime) && DateTime.TryParse((string)args.data.Rows[0][0], out temp_dt))
                        {
                            evt(this, new DataGotEventArgs(dev_op, temp_dt));
                            converted = true;
                        }
                    }
                }
                // For example, an int was expected but the cell held "abc", so the whole table is
                // sent instead; that table is null when the query failed.
                if (!converted)
                {
                    evt(this, new DataGotEventArgs(dev_op, args.data));
                }
            }
        }

    }
}
