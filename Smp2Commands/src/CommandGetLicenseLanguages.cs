/*
 * Builds the parameterless LICENSE_LANGS_GET command; the default response timeout here is 1000
 * ms.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	/// <summary>
	/// Get licensed languages command
	/// </summary>
	public class CommandGetLicenseLanguages : Command
	{
		public		const string	CMD_STR =		"LICENSE_LANGS_GET";
		
		public CommandGetLicenseLanguages(
			int				timeout_msec = 1000
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
