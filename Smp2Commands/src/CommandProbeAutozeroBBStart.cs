/*
 * Builds the parameterless AUTOZERO_BB command with a 1000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeAutozeroBbStart : Command
	{
		public		const string	CMD_STR =		"AUTOZERO_BB";
		
		public CommandProbeAutozeroBbStart(
			int				timeout_msec = 1000
			)
			: base(CMD_STR, timeout_msec)
		{}
	}
}
