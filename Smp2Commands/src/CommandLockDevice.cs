/*
 * Builds LOCK_DEV, sending the flag in the lock parameter as "1" for true and "0" for false.
 */
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandLockDevice : Command
	{
		public		const string	CMD_STR =		"LOCK_DEV";
		
		public CommandLockDevice(
			bool				lock_enabled,
			int				timeout_msec = 3000
			)
			: base(CMD_STR, timeout_msec)
		{
            string lock_val;

            lock_val = (lock_enabled) ? "1" : "0";
                
            SetParameter("lock", lock_val); 
		}
	}
}
