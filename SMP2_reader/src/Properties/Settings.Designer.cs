namespace SMP2_reader.Properties
{
    /// <summary>
    /// Application and user settings (the form Visual Studio generates from Settings.settings).
    /// User-scoped values are saved per user by Save(); app.config carries the same defaults.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SMP2")]
        public string SMP2
        {
            get { return ((string)(this["SMP2"])); }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string localPath
        {
            get { return ((string)(this["localPath"])); }
            set { this["localPath"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired
        {
            get { return ((bool)(this["UpgradeRequired"])); }
            set { this["UpgradeRequired"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string languageCulture
        {
            get { return ((string)(this["languageCulture"])); }
            set { this["languageCulture"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:5080/comm/smp/")]
        public string Control_server_path
        {
            get { return ((string)(this["Control_server_path"])); }
            set { this["Control_server_path"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Control_server_user
        {
            get { return ((string)(this["Control_server_user"])); }
            set { this["Control_server_user"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Control_server_password
        {
            get { return ((string)(this["Control_server_password"])); }
            set { this["Control_server_password"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool tobeRegistered
        {
            get { return ((bool)(this["tobeRegistered"])); }
            set { this["tobeRegistered"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int googleMapsZoom
        {
            get { return ((int)(this["googleMapsZoom"])); }
            set { this["googleMapsZoom"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string GPS_format
        {
            get { return ((string)(this["GPS_format"])); }
            set { this["GPS_format"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ExportInOneExcel
        {
            get { return ((bool)(this["ExportInOneExcel"])); }
            set { this["ExportInOneExcel"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ExportWithTemplate
        {
            get { return ((bool)(this["ExportWithTemplate"])); }
            set { this["ExportWithTemplate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExportTemplatePath
        {
            get { return ((string)(this["ExportTemplatePath"])); }
            set { this["ExportTemplatePath"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool exportGraphInExcel
        {
            get { return ((bool)(this["exportGraphInExcel"])); }
            set { this["exportGraphInExcel"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool exportMapInExcel
        {
            get { return ((bool)(this["exportMapInExcel"])); }
            set { this["exportMapInExcel"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool exportSnapshotsInExcel
        {
            get { return ((bool)(this["exportSnapshotsInExcel"])); }
            set { this["exportSnapshotsInExcel"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExportLimitLines
        {
            get { return ((string)(this["ExportLimitLines"])); }
            set { this["ExportLimitLines"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FFT_limit_lines_enabled
        {
            get { return ((bool)(this["FFT_limit_lines_enabled"])); }
            set { this["FFT_limit_lines_enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FFTChartTotal
        {
            get { return ((bool)(this["FFTChartTotal"])); }
            set { this["FFTChartTotal"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FFTChartX
        {
            get { return ((bool)(this["FFTChartX"])); }
            set { this["FFTChartX"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FFTChartY
        {
            get { return ((bool)(this["FFTChartY"])); }
            set { this["FFTChartY"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FFTChartZ
        {
            get { return ((bool)(this["FFTChartZ"])); }
            set { this["FFTChartZ"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.73.0")]
        public string lastFirmware
        {
            get { return ((string)(this["lastFirmware"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0.0")]
        public string lastExpBoardFirmware
        {
            get { return ((string)(this["lastExpBoardFirmware"])); }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool liveFieldFullScreen
        {
            get { return ((bool)(this["liveFieldFullScreen"])); }
            set { this["liveFieldFullScreen"] = value; }
        }
    }
}
