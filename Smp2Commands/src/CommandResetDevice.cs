/*
 * Builds the parameterless RESET command; the caller must always give the timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandResetDevice : Command
	{
		public		const string	CMD_STR =		"RESET";
		
        public CommandResetDevice(
			int timeout_msec
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
