/*
 * Builds PROBE_VERSION, sending the version's value_char as a one-character string in the version
 * parameter.
 */
using SpecsNS = ProbeSpecs;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeSetVersion : Command
	{
		public		const string	CMD_STR =		"PROBE_VERSION";
		
		public CommandProbeSetVersion(SpecsNS.ProbeVersion new_version, int timeout_msec = 2000) : base(CMD_STR, timeout_msec)
		{
			SetParameter("version", new_version.value_char.ToString());
		}
	}
}
