/*
 * Builds the parameterless GET_VOLTS command; the response timeout defaults to 1500 ms.
 */
using GeometryNS = Physics.Geometry;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeSampleCalibGet : Command
	{
		public		const string	CMD_STR =		"GET_VOLTS";

		public CommandProbeSampleCalibGet(
			int 				timeout_msec = 1500
			)
			: base(CMD_STR, timeout_msec)
		{
		}

	}
}
