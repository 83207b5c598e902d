/*
 * Builds the parameterless EXP400K_RECALC_GAIN command; the caller must always give the timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandExp400kRecalculateGain : Command
	{
		public		const string	CMD_STR =		"EXP400K_RECALC_GAIN";
		
        public CommandExp400kRecalculateGain(
			int 				timeout_msec
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
