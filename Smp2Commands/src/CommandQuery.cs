/*
 * Builds QUERY with the query as its text parameter; null leaves it out.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandQuery : Command
	{
		public		const string	CMD_STR =		"QUERY";

		public CommandQuery(
			string				query,
			int				timeout_msec = 3500
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("text", query);
		}
	}
}
