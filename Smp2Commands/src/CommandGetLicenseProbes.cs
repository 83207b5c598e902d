using UtilsNS = Utils;

namespace Smp2Commands
{
	/// <summary>
	/// Get licensed probe mode command
	/// </summary>
	public class CommandGetLicenseProbes : Command
	{
		public		const string	CMD_STR =		"LICENSE_PROBES_GET";
		
		/// <summary>
		/// Reads the probe licence mode with no parameters.
		/// </summary>
		public CommandGetLicenseProbes(
			int				timeout_msec = 1000
			)
			: base(CMD_STR, timeout_msec)
		{
			
		}
	}
}
