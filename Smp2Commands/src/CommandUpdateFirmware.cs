/*
 * Builds UPDATE_FIRMWARE with one file_path parameter and a 120000 ms default timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandUpdateFirmware : Command
	{
		public		const string	CMD_STR =		"UPDATE_FIRMWARE";

		public CommandUpdateFirmware(
			string 				file_path, 
			int 				timeout_msec = 120000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("file_path", file_path);
		}

	}
}
