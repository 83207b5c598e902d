/*
 * Builds KEY with the key name as its key parameter; null leaves it out.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandKey : Command
	{
		public		const string	CMD_STR =		"KEY";

		public CommandKey(
			string 				key_name,
			int				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("key", key_name);
		}
	}
}
