/*
 * Builds the parameterless GET_SEL_FIELD command; the caller always gives the timeout.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandGetSelField : Command
	{
		public		const string	CMD_STR =		"GET_SEL_FIELD";
		
		public CommandGetSelField(int timeout_msec)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
