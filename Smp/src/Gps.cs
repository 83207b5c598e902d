/*
 * Reads the current GPS data from the device with a blocking command. On success it hands back a
 * copy of the typed reply, and on failure it returns false.
 */
using RJCP.IO.Ports;

namespace Smp
{
    public class Gps : SmpComponent
    {
        public Gps(Communications comms) : base(comms)
        {
        }

        public bool GetCurrentData(out Smp2Commands.ReplyGetGpsData data)
        {
            bool ret_val = false;
            data = null;

            DeviceOperation oper = new DeviceOperation(new Smp2Commands.CommandGetGpsData(4000), _comms);
            Smp2Commands.ReplyGetGpsData reply_object;
            DeviceOperationEventArgs result = oper.RunBlocking();

            // Data stays null unless the operation succeeds and its answer parses as a
            // ReplyGetGpsData.
            if( result.is_success )
            {
                if(result.answer.GetTypedResult<Smp2Commands.ReplyGetGpsData>(out reply_object))
                {
                    data = new Smp2Commands.ReplyGetGpsData(reply_object);
                    ret_val = true;
                }
            }
            return ret_val;
        }

    }
}
