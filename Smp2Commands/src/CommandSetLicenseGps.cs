using UtilsNS = Utils;

namespace Smp2Commands
{
	/// <summary>
	/// Exclusive command for Admins to set a new gps license mode
	/// </summary>
	public class CommandSetLicenseGps : Command
	{
		public		const string	CMD_STR =		"LICENSE_GPS_SET";
		
		public CommandSetLicenseGps(
			string                     gps_enabled,
			string							token,
			string							pwd,
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
			// Each null argument drops only its own parameter; the rest are still sent.
			SetParameter("enabled", gps_enabled);
			SetParameter("token", token);
			SetParameter("pwd", pwd);
		}
	}
}
