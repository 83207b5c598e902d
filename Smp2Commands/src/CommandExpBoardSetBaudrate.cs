/*
 * Builds EXPBOARD_SENT_BAUDRATE, sending the baudrate as decimal text; the default timeout is 5000
 * ms.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandExpBoardSetBaudrate : Command
	{
		public		const string	CMD_STR =		"EXPBOARD_SENT_BAUDRATE";
		
		public CommandExpBoardSetBaudrate(
			int				baudrate,
			int				timeout_msec = 5000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("baudrate", baudrate.ToString());
		}
	}
}
