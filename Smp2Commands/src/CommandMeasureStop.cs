/*
 * Builds the parameterless MEASURE_STOP command; the caller must always give the timeout.
 */
using PhysicsNS = Physics;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandMeasureStop : Command
	{
		public		const string	CMD_STR =		"MEASURE_STOP";

		
		public CommandMeasureStop(int timeout_msec) : base(CMD_STR, timeout_msec)
		{}
	}
}
