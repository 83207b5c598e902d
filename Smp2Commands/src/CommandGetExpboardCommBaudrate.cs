/*
 * Builds the parameterless EXP_GET_BAUDRATE command; the response timeout defaults to 5000 ms.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandGetExpboardCommBaudrate : Command
	{
		public		const string	CMD_STR =		"EXP_GET_BAUDRATE";
		
		public CommandGetExpboardCommBaudrate(
			int				timeout_msec = 5000
			)
			: base(CMD_STR, timeout_msec)
		{}
	}
}
