/*
 * Builds FILE_MD5 with one file_path parameter; the response timeout defaults to 7000 ms.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandFileMd5 : Command
	{
		public		const string	CMD_STR =		"FILE_MD5";

		public CommandFileMd5(
			string 				file_path,
			int 				timeout_msec = 7000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("file_path", file_path);
		}

	}
}
