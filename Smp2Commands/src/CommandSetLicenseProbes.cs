using UtilsNS = Utils;

namespace Smp2Commands
{
	/// <summary>
	/// Exclusive command for Admins to set a new probe licence mode
	/// </summary>
	public class CommandSetLicenseProbes : Command
	{
		public		const string	CMD_STR =		"LICENSE_PROBES_SET";
		
		public CommandSetLicenseProbes(
			string				license,
			string				token,
			string				pwd,
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
			// Each null argument drops only its own parameter; the rest are still sent.
			SetParameter("probe_mode", license);
			SetParameter("token", token);
			SetParameter("pwd", pwd);
		}
	}
}
