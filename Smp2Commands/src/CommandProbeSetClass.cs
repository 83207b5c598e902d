/*
 * Builds PROBE_CLASS, sending the class's value_char as a one-character string in the class
 * parameter.
 */
using SpecsNS = ProbeSpecs;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeSetClass : Command
	{
		public		const string	CMD_STR =		"PROBE_CLASS";
		
		public CommandProbeSetClass(SpecsNS.ProbeClass new_class, int timeout_msec = 2000) : base(CMD_STR, timeout_msec)
		{
			SetParameter("class", new_class.value_char.ToString());
		}
	}
}
