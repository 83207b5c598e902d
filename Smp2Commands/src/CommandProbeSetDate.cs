/*
 * Builds PROBE_DATE with the date as zero-padded year-month-day; the time of day is dropped.
 */
using System;
using SpecsNS = ProbeSpecs;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeSetDate : Command
	{
		public		const string	CMD_STR =		"PROBE_DATE";
			
		public CommandProbeSetDate(DateTime new_date, int timeout_msec = 2000) : base(CMD_STR, timeout_msec)
		{
			SetParameter("date", new_date.ToString("yyyy-MM-dd"));
		}
	}
}
