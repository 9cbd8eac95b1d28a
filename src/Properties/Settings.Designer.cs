/*
 * Typed access to the user settings listed in Settings.settings: one property per setting, read and
 * written through ApplicationSettingsBase and stored per user by Save.
 */
namespace TerraAdmin.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// The one shared settings instance of the program.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("de-DE")]
        public string Language
        {
            get
            {
                return ((string)(this["Language"]));
            }
            set
            {
                this["Language"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LicenseKey
        {
            get
            {
                return ((string)(this["LicenseKey"]));
            }
            set
            {
                this["LicenseKey"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsTrialStarted
        {
            get
            {
                return ((bool)(this["IsTrialStarted"]));
            }
            set
            {
                this["IsTrialStarted"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01")]
        public global::System.DateTime TrialStartDate
        {
            get
            {
                return ((global::System.DateTime)(this["TrialStartDate"]));
            }
            set
            {
                this["TrialStartDate"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired
        {
            get
            {
                return ((bool)(this["UpgradeRequired"]));
            }
            set
            {
                this["UpgradeRequired"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DataPath
        {
            get
            {
                return ((string)(this["DataPath"]));
            }
            set
            {
                this["DataPath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int TransferDay
        {
            get
            {
                return ((int)(this["TransferDay"]));
            }
            set
            {
                this["TransferDay"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int TransferMonth
        {
            get
            {
                return ((int)(this["TransferMonth"]));
            }
            set
            {
                this["TransferMonth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2026")]
        public int Year
        {
            get
            {
                return ((int)(this["Year"]));
            }
            set
            {
                this["Year"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InsertEmptyPage
        {
            get
            {
                return ((bool)(this["InsertEmptyPage"]));
            }
            set
            {
                this["InsertEmptyPage"] = value;
            }
        }
    }
}
