/*
 * Builds the parameterless GET_CALIB command; the response timeout defaults to 4000 ms.
 */
using GeometryNS = Physics.Geometry;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandGetProbeCalib : Command
	{
		public		const string	CMD_STR =		"GET_CALIB";

		public CommandGetProbeCalib(
			int 				timeout_msec = 4000
			)
			: base(CMD_STR, timeout_msec)
		{
		}

	}
}
