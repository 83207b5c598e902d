/*
 * Builds the parameterless INFO_SYSTEM command with a 2000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandInfoSystem : Command
	{
		public		const string	CMD_STR =		"INFO_SYSTEM";

		public CommandInfoSystem(
			int 				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
		}

	}
}
