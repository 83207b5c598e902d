/*
 * Wraps a device reply as a query result: success is cleared unless the reply's runtime type is
 * exactly ReplyQuery, and data yields its result table, or null when unsuccessful.
 */
using System.Data;
using Smp2Commands;

namespace Smp
{
    public class QueryOpEventArgs : DeviceOperationEventArgs
    {
        public DataTable data
        {
            get
            {
                DataTable ret = null;
                ReplyQuery query_reply;
                if (is_success && answer.GetTypedResult(out query_reply))
                {
                    ret = query_reply.result_table;
                }
                return ret;
            }
        }

        public QueryOpEventArgs(Reply reply) : base(reply)
        {
            // Comparing full type names means a subclass of ReplyQuery also counts as a failure.
            if (answer.GetType().FullName != typeof(ReplyQuery).FullName)
            {
                is_success = false;
            }
        }
        public QueryOpEventArgs(DeviceOperationEventArgs dev_args) : this(dev_args.answer) { }
    }

}
