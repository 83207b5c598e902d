/*
 * Builds EXPBOARD_SEND_DATA carrying hex_data.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandExpBoardSendData : Command
	{
		public		const string	CMD_STR =		"EXPBOARD_SEND_DATA";
		
		public CommandExpBoardSendData(
			string				hex_string,
			int				timeout_msec = 5000
			)
			: base(CMD_STR, timeout_msec)
		{
			// Text that IsHexString rejects is replaced by an empty string, so hex_data is still
			// sent but empty.
			if (UtilsNS.StringUtils.IsHexString(hex_string) == false)
				hex_string = string.Empty;

			SetParameter("hex_data", hex_string);
		}
	}
}
