/*
 * Builds FILE_READ with file_path, start_pointer and max_bytes, in that order, the numbers as
 * decimal text.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandFileRead : Command
	{
		public		const string	CMD_STR =		"FILE_READ";

		public CommandFileRead(
			string 				file_path, 
			long 				start_ptr,
			int				max_bytes,
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("file_path", file_path);
			SetParameter("start_pointer", start_ptr.ToString());
			SetParameter("max_bytes", max_bytes.ToString());
		}
	}
}
