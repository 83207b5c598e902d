/*
 * Builds the parameterless GET_LCD_INFO command; the response timeout defaults to 1000 ms.
 */
using GeometryNS = Physics.Geometry;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandLcdInfoGet : Command
	{
		public		const string	CMD_STR =		"GET_LCD_INFO";

		public CommandLcdInfoGet(
			int 				timeout_msec = 1000
			)
			: base(CMD_STR, timeout_msec)
		{
		}
	}
}
