/*
 * Builds EXP400K_FILTER, turning the filter enum into its numeric value and sending it as the
 * filter parameter.
 */
using SpecsNS = ProbeSpecs;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandExp400kSetProbeFilter : Command
	{
		public		const string	CMD_STR =		"EXP400K_FILTER";
		
		public CommandExp400kSetProbeFilter(
			SpecsNS.WP10_common.Filter 	filter, 
			int 		timeout_msec = 4000
			)
			: base(CMD_STR, timeout_msec)
		{
			// Stays -1 for any enum member other than the four listed, and then no filter
			// parameter is added; F25, for example, is sent as "25".
			int filter_value = -1;

                 if (filter == SpecsNS.WP10_common.Filter.F1)   filter_value =   1;
            else if (filter == SpecsNS.WP10_common.Filter.F10)  filter_value =  10;
            else if (filter == SpecsNS.WP10_common.Filter.F25)  filter_value =  25;
            else if (filter == SpecsNS.WP10_common.Filter.F100) filter_value = 100;

            if (filter_value > 0)
                SetParameter("filter", filter_value.ToString());
		}
	}
}
