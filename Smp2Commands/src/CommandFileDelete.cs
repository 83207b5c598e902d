/*
 * Builds FILE_DEL with one file_path parameter; a null path leaves the parameter out.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandFileDelete : Command
	{
		public		const string	CMD_STR =		"FILE_DEL";

		public CommandFileDelete(
			string 				file_path,
			int				timeout_msec = 1000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("file_path", file_path);
		}
	}
}
