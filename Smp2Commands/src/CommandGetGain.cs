/*
 * Builds the parameterless GET_GAIN command; the response timeout defaults to 2000 ms.
 */
using GeometryNS = Physics.Geometry;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandGetGain : Command
	{
		public		const string	CMD_STR =		"GET_GAIN";

		public CommandGetGain(
			int 				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
		}

	}
}
