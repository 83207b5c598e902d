/*
 * Builds the parameterless DISK_INFO command with a 2000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandDiskInfo : Command
	{
		public		const string	CMD_STR =		"DISK_INFO";
		
		public CommandDiskInfo(
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
		}

	}
}
