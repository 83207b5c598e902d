/*
 * Carries whether new firmware is running, stamped with the local time at which the arguments
 * object was created.
 */
using System;
using Utils;

namespace Smp
{
    public class FirmwareChangedEventArgs : EventArgs
    {
        public enum Status
        {
            Connected, Disconnected
        }

        public bool new_firmware_is_running;
        public DateTime time = DateTime.Now;
        public FirmwareChangedEventArgs(bool is_running)
        {
            new_firmware_is_running = is_running;
        }
    }
}
