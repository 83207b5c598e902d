/*
 * Builds the parameterless PROBE_FEED_V command; the response timeout defaults to 1500 ms.
 */
using GeometryNS = Physics.Geometry;

namespace Smp2Commands
{
	public class CommandGetProbeFeedVolts : Command
	{
		public		const string	CMD_STR =		"PROBE_FEED_V";
		
		public CommandGetProbeFeedVolts(
			int				timeout_msec = 1500
			)
			: base(CMD_STR, timeout_msec)
		{}
	}
}
