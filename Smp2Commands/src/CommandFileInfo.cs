/*
 * Builds FILE_INFO with one file_path parameter; the response timeout defaults to 7000 ms.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandFileInfo : Command
	{
		public		const string	CMD_STR =		"FILE_INFO";

		public CommandFileInfo(
			string 				file_path,
			int 				timeout_msec = 7000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("file_path", file_path);
		}

	}
}
