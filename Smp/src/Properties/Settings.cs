using System.Configuration;

namespace Smp.Properties
{
    /// <summary>
    /// Communication settings of the library (application scope, defaults in code).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        /// <summary>Reply wait for commands sent without a timeout of their own.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("2000")]
        public int SERIAL_READ_TIMEOUT_MSECS { get { return (int)this["SERIAL_READ_TIMEOUT_MSECS"]; } }

        [ApplicationScopedSetting]
        [DefaultSettingValue("4096")]
        public int SERIAL_IN_BUFFER_SIZE { get { return (int)this["SERIAL_IN_BUFFER_SIZE"]; } }

        /// <summary>Device input buffer assumed until INFO_SYSTEM reports it (4096-byte text packets).</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("4957")]
        public int DEVICE_DEFAULT_IN_BUFF_SIZE { get { return (int)this["DEVICE_DEFAULT_IN_BUFF_SIZE"]; } }

        [ApplicationScopedSetting]
        [DefaultSettingValue("10")]
        public int SNAPSHOT_MAX_ERRORS { get { return (int)this["SNAPSHOT_MAX_ERRORS"]; } }

        [ApplicationScopedSetting]
        [DefaultSettingValue("10")]
        public int FILE_RETR_MAX_ERRORS { get { return (int)this["FILE_RETR_MAX_ERRORS"]; } }

        [ApplicationScopedSetting]
        [DefaultSettingValue("10")]
        public int FILE_PUT_MAX_ERRORS { get { return (int)this["FILE_PUT_MAX_ERRORS"]; } }
    }
}
