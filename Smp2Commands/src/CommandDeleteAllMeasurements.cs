/*
 * Builds the parameterless DEL_ALL_MEAS command; its response timeout defaults to 300000 ms.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandDeleteAllMeasurements : Command
	{
		public		const string	CMD_STR =		"DEL_ALL_MEAS";
		
		public CommandDeleteAllMeasurements(
			int				timeout_msec = 300000
			) : base(CMD_STR, timeout_msec)
		{
		}
	}
}
