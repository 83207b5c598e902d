/*
 * Builds the parameterless RESET_EEPROM command with a 2000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandResetEeprom : Command
	{
		public const string				CMD_STR =		"RESET_EEPROM";

		public CommandResetEeprom(
			int timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
