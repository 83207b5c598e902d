using UtilsNS = Utils;

namespace Smp2Commands
{
	/// <summary>
	/// Exclusive command for Admins to set licensed languages
	/// </summary>
	public class CommandSetLicenseLangs : Command
	{
		public		const string	CMD_STR =		"LICENSE_LANGS_SET";
		
		public CommandSetLicenseLangs(
			string				licensed_langs,
			string				token,
			string				pwd,
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
			// Each null argument drops only its own parameter; the rest are still sent.
			SetParameter("licensed_langs", licensed_langs);
			SetParameter("token", token);
			SetParameter("pwd", pwd);
		}
	}
}
