/*
 * Builds the parameterless GET_CORRECTION command; the response timeout defaults to 3000 ms.
 */
using GeometryNS = Physics.Geometry;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeGetCorrection : Command
	{
		public		const string	CMD_STR =		"GET_CORRECTION";

		public CommandProbeGetCorrection(
			int 				timeout_msec = 3000
			)
			: base(CMD_STR, timeout_msec)
		{
		}

	}
}
