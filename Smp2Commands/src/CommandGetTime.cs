/*
 * Builds the parameterless GET_TIME command; the caller always gives the timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandGetTime : Command
	{
		public		const string	CMD_STR =		"GET_TIME";

		public CommandGetTime(
			int timeout_msec
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
