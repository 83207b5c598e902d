/*
 * Builds GET_MEAS_STATS; meas_id is always sent, as "0" when no id is given.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandGetMeasureStats : Command
	{
		public		const string	CMD_STR =		"GET_MEAS_STATS";
		
		public CommandGetMeasureStats(
			long				measure_id = 0,
			int				timeout_msec = 60000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("meas_id", measure_id.ToString());
		}
	}
}
