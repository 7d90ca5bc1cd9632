using System.Configuration;

namespace SSDFirmwareUpdate.Properties
{
    /// <summary>
    /// The application settings; their values are in App.config (SSDFirmwareUpdate.exe.config).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The firmware revision that the matched drives must run.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("TESTREV1")]
        public string Firmware
        {
            get { return (string)this["Firmware"]; }
        }
    }
}
