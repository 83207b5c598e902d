using UtilsNS = Utils;

namespace Smp2Commands
{
	/// <summary>
	/// Exclusive command for Admins to set a new limits license
	/// </summary>
	public class CommandSetLicenseLimits : Command
	{
		public		const string	CMD_STR =		"LICENSE_LIMITS_SET";
		
		public CommandSetLicenseLimits(
			string				licensed_limits,
			string				token,
			string				pwd,
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
			// Each null argument drops only its own parameter; the rest are still sent.
			SetParameter("licensed_limits", licensed_limits);
			SetParameter("token", token);
			SetParameter("pwd", pwd);
		}
	}
}
