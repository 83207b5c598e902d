/*
 * Makes the device beep with the given count, frequency and on/off times. It sends one blocking
 * command and reports whether a typed beep reply came back.
 */
namespace Smp
{
    public class HumanInterface : SmpComponent
    {
        public HumanInterface(Communications comms) : base(comms)
        {
        }

        public bool Beep(int num_beeps, int freq, int ms_on, int ms_off, int timeout_ms = 2000)
        {
            Smp2Commands.ReplyBeep comm_data;
            bool ret_bool = false;

            DeviceOperation oper = new DeviceOperation(new Smp2Commands.CommandBeep(num_beeps, freq, ms_on, ms_off, timeout_ms), this._comms);
            DeviceOperationEventArgs result = oper.RunBlocking();

            // Success needs both a completed operation and a reply of type ReplyBeep; the reply's
            // contents are not used.
            if(result.is_success)
            {
                if (result.answer.GetTypedResult<Smp2Commands.ReplyBeep>(out comm_data))
                {
                    ret_bool = true;
                }
            }
            return ret_bool;
        }
    }
}
