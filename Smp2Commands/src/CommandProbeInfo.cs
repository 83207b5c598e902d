/*
 * Builds the parameterless PROBE_INFO command with a 3000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeInfo : Command
	{
		public		const string	CMD_STR =		"PROBE_INFO";

		public CommandProbeInfo(
			int 				timeout_msec = 3000
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
