/*
 * Builds the parameterless EXP400K_VERSION command with a default 2000 ms timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandExp400kGetFwVersion : Command
	{
		public		const string	CMD_STR =		"EXP400K_VERSION";
		
		public CommandExp400kGetFwVersion(
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{}
	}
}
