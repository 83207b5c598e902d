/*
 * Builds the parameterless FORMAT_SD command; the caller must always give the timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandFormatSD : Command
	{
		public		const string	CMD_STR =		"FORMAT_SD";

		public CommandFormatSD(
			int timeout_msec
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
