/*
 * Builds the parameterless INFO_CFG command; the caller always gives the timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandInfoConfig : Command
	{
		public		const string	CMD_STR =		"INFO_CFG";

		public CommandInfoConfig(
			int 				timeout_msec
			)
			: base(CMD_STR, timeout_msec)
		{
		}

	}
}
