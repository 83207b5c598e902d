/*
 * Builds EXP400K_AVG, sending the averaging enum's integer value as decimal text in the avg
 * parameter.
 */
using SpecsNS = ProbeSpecs;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandExp400kSetFFTAvg : Command
	{
		public		const string	CMD_STR =		"EXP400K_AVG";
		
		public CommandExp400kSetFFTAvg(
			SpecsNS.WP10_common.FFTAvg 	avg, 
			int 		timeout_msec = 4000
			)
			: base(CMD_STR, timeout_msec)
		{
            SetParameter("avg", ((int)avg).ToString());
		}
	}
}
