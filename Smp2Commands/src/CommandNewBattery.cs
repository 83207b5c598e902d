/*
 * Builds the parameterless NEW_BATTERY command; the caller always gives the timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandNewBattery : Command
	{
		public const string				CMD_STR =		"NEW_BATTERY";

		public CommandNewBattery(
			int timeout_msec
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
