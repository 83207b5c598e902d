/*
 * Builds SNAPSHOT with start_row then num_rows, both as decimal text; the default timeout is 2000
 * ms.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandSnapshot : Command
	{
		public		const string	CMD_STR =		"SNAPSHOT";

		public CommandSnapshot(
			int 				start_row, 
			int 				num_rows,
			int				timeout_msec = 2000
		    )
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("start_row", start_row.ToString());
			SetParameter("num_rows", num_rows.ToString());
		}
	}
}
