/*
 * Builds FILE_LIST with one path parameter; a null path leaves it out.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandFileList : Command
	{
		public		const string	CMD_STR =		"FILE_LIST";

		public CommandFileList(
			string 				path,
			int				timeout_msec = 700
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("path", path);
		}

	}
}
