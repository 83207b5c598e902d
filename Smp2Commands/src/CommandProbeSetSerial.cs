/*
 * Builds PROBE_SERIAL; the new_class argument is sent as the serial parameter.
 */
using SpecsNS = ProbeSpecs;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandProbeSetSerial : Command
	{
		public		const string	CMD_STR =		"PROBE_SERIAL";
		
		public CommandProbeSetSerial(string new_class, int timeout_msec = 2000) : base(CMD_STR, timeout_msec)
		{
			SetParameter("serial", new_class);
		}
	}
}
