/*
 * Builds the parameterless DELETE_CORRECTION command; the response timeout defaults to 3000 ms.
 */
using UtilsNS = Utils;
using SpecsNS = ProbeSpecs;

namespace Smp2Commands
{
	public class CommandProbeDeleteCorrection : Command
	{
		public		const string	CMD_STR =		"DELETE_CORRECTION";

		public CommandProbeDeleteCorrection(
			int 				timeout_msec = 3000
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
