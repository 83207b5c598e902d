/*
 * Builds the parameterless MEASURE_STATUS command; the caller must always give the timeout.
 */
using PhysicsNS = Physics;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandMeasureStatus : Command
	{
		public		const string	CMD_STR =		"MEASURE_STATUS";
		
		public CommandMeasureStatus(int timeout_msec) : base(CMD_STR, timeout_msec)
		{
		}
	}
}
