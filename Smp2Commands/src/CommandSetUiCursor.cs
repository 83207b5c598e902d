/*
 * Builds SET_UI_CURSOR, sending the bin index as decimal text in cursor_bin; the timeout has no
 * default.
 */
using PhysicsNS = Physics;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandSetUiCursor : Command
	{
		public		const string	CMD_STR =		"SET_UI_CURSOR";
		
		public CommandSetUiCursor(int new_bin, int timeout_msec)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("cursor_bin", new_bin.ToString());
		}
	}
}
