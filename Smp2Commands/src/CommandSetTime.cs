/*
 * Builds SET_TIME with new_date_time as year-month-day and 24-hour time to whole seconds.
 */
using System;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandSetTime : Command
	{
		public		const string	CMD_STR =		"SET_TIME";

		public CommandSetTime(
			DateTime 			new_time,
			int 				timeout_msec
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("new_date_time", new_time.ToString("yyyy-MM-dd HH:mm:ss"));
		}
	}
}
