/*
 * Builds the parameterless GET_OFFSET command with a 50000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeOffsetMeasure : Command
	{
		public		const string	CMD_STR =		"GET_OFFSET";
		
		public CommandProbeOffsetMeasure(
			int				timeout_msec = 50000
			)
			: base(CMD_STR, timeout_msec)
		{}
	}
}
