/*
 * Builds the parameterless GET_EXPBOARD command with a 2000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandGetExpansionBoardData : Command
	{
		public		const string	CMD_STR =		"GET_EXPBOARD";
		
		public CommandGetExpansionBoardData(
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{}
	}
}
