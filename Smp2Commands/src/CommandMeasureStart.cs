/*
 * Builds MEASURE_START, either bare or with a measure_name parameter; a null name also leaves the
 * parameter out.
 */
using PhysicsNS = Physics;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandMeasureStart : Command
	{
		public		const string	CMD_STR =		"MEASURE_START";
		
		public CommandMeasureStart(int timeout_msec) : base(CMD_STR, timeout_msec)
		{
		}

		public CommandMeasureStart(int timeout_msec, string measure_name) : base(CMD_STR, timeout_msec)
		{
			SetParameter("measure_name", measure_name);
		}
	}
}
