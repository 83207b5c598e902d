/*
 * Builds the same RESET instruction as CommandResetDevice, but with a 2000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandSystemReset : Command
	{
		public		const string	CMD_STR =		"RESET";

		public CommandSystemReset(
			int timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
