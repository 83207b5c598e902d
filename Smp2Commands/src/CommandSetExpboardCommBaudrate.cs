/*
 * Builds EXP_SET_BAUDRATE, sending the baudrate as decimal text; the default timeout is 5000 ms.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandSetExpboardCommBaudrate : Command
	{
		public		const string	CMD_STR =		"EXP_SET_BAUDRATE";
		
		public CommandSetExpboardCommBaudrate(
			int				baudrate,
			int				timeout_msec = 5000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("baudrate", baudrate.ToString());
		}
	}
}
