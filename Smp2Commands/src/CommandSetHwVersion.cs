/*
 * Builds SET_HW_VERSION, sending the hardware version number as decimal text in hw_version.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandSetHwVersion : Command
	{
		public		const string	CMD_STR =		"SET_HW_VERSION";

		public CommandSetHwVersion(
			int 				hw_version,
			int 				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("hw_version", hw_version.ToString());
		}
	}
}
