using UtilsNS = Utils;

namespace Smp2Commands
{
	/// <summary>
	/// Get gps licencse mode command
	/// </summary>
	public class CommandGetLicenseGps : Command
	{
		public		const string	CMD_STR =		"LICENSE_GPS_GET";
		
		/// <summary>
		/// Reads the GPS licence mode with no parameters.
		/// </summary>
		public CommandGetLicenseGps(
			int				timeout_msec = 1000
			)
			: base(CMD_STR, timeout_msec)
		{
			
		}
	}
}
