/*
 * Typed access to the program's settings. The two user-scoped values have setters and are stored
 * per user, while the four application-scoped ones have only getters. Every value goes through the
 * base class's string-keyed indexer, and each getter casts the result to the property's type.
 */
using System.Configuration;

namespace LeptonUI.Properties
{
    /// <summary>
    /// The window placement and the upgrade flag are kept per user; the server and contact
    /// addresses are set in LeptonUI.exe.config.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that calls from several threads are
        /// serialized.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainWindowPlacement
        {
            get { return (string)this["MainWindowPlacement"]; }
            set { this["MainWindowPlacement"] = value; }
        }

        /// <summary>
        /// The default text "True" is converted to a bool, so a new user starts with this flag set.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpdateSettings
        {
            get { return (bool)this["UpdateSettings"]; }
            set { this["UpdateSettings"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string LicenceServer
        {
            get { return (string)this["LicenceServer"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SupportContact
        {
            get { return (string)this["SupportContact"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string UpdateUrl
        {
            get { return (string)this["UpdateUrl"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string BuyUrl
        {
            get { return (string)this["BuyUrl"]; }
        }
    }
}
