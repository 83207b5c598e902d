/*
 * Builds SET_GAIN with a numeric mode code: USER96_MAN is "1", MAN is "2" and AUTO is "0".
 */
using SpecsNS = ProbeSpecs;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandSetGain : Command
	{
		public		const string	CMD_STR =		"SET_GAIN";
		
        public CommandSetGain(
			SpecsNS.Probes.GainMode 	mode, 
			int 						gain_value = 0,
			int 						timeout_msec = 5000
			)
			: base(CMD_STR, timeout_msec)
		{
			switch (mode)
			{
				case SpecsNS.Probes.GainMode.USER96_MAN:
					SetParameter("mode", "1");
					break;
				case SpecsNS.Probes.GainMode.MAN:
					SetParameter("mode", "2");
					break;

				case SpecsNS.Probes.GainMode.AUTO: 
					SetParameter("mode", "0");
					// gain_value is sent only in this AUTO branch; other modes ignore it, and
					// unlisted modes send no parameters.
					SetParameter("gain_value", gain_value.ToString());
					break;
				default:
					break;
			}

		}
	}
}
