/*
 * Builds the parameterless LICENSE_LIMITS_GET command; the default response timeout is 1000 ms.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	/// <summary>
	/// Get licensed limits
	/// </summary>
	public class CommandGetLicenseLimits : Command
	{
		public		const string	CMD_STR =		"LICENSE_LIMITS_GET";
		
		public CommandGetLicenseLimits(
			int				timeout_msec = 1000
			)
			: base(CMD_STR, timeout_msec)
		{
			
		}
	}
}
