/*
 * Builds the parameterless DEL_ALL_DATA command with a 300000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandDeleteAllData : Command
	{
		public		const string	CMD_STR =		"DEL_ALL_DATA";
		
		public CommandDeleteAllData(
			int				timeout_msec = 300000
			) : base(CMD_STR, timeout_msec)
		{
		}
	}
}
