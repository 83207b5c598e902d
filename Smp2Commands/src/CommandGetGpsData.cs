/*
 * Builds the parameterless GET_GPS_DATA command with a 4000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandGetGpsData : Command
	{
		public		const string	CMD_STR =		"GET_GPS_DATA";
		
		public CommandGetGpsData(
			int				timeout_msec = 4000
			)
			: base(CMD_STR, timeout_msec)
		{}
	}
}
