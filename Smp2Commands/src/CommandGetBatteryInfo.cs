/*
 * Builds the parameterless BATTERY_INFO command with a 2000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandGetBatteryInfo : Command
	{
		public		const string	CMD_STR =		"BATTERY_INFO";
		
		public CommandGetBatteryInfo(
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{}
	}
}
