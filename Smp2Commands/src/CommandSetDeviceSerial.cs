/*
 * Builds SET_DEVICE_SERIAL with the new serial as device_serial; null leaves the parameter out.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandSetDeviceSerial : Command
	{
		public		const string	CMD_STR =		"SET_DEVICE_SERIAL";

		public CommandSetDeviceSerial(
			string 				new_serial,
			int 				timeout_msec = 2000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("device_serial", new_serial);
		}
	}
}
