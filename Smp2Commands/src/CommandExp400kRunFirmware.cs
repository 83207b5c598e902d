/*
 * Builds EXP400K_RUN_FIRMWARE with file_path then baudrate; a null file_path leaves that parameter
 * out.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandExp400kRunFirmware : Command
	{
		public		const string	CMD_STR =		"EXP400K_RUN_FIRMWARE";
		
		public CommandExp400kRunFirmware(
			string 				file_path, 
			int				baudrate, 
			int				timeout_msec
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("file_path", file_path);
			SetParameter("baudrate", baudrate.ToString());
		}
	}
}
