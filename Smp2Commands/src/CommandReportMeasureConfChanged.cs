/*
 * Builds the parameterless RELOAD_DB_MEAS_CONF command with a 3000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandReportMeasureConfChanged : Command
	{
		public		const string	CMD_STR =		"RELOAD_DB_MEAS_CONF";
		
		public CommandReportMeasureConfChanged(
			int				timeout_msec = 3000
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
