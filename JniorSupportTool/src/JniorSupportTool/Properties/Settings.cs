/*
 * Keeps the main window's state, position and size, plus four dismissed-version strings, as
 * user-scoped application settings. All code goes through Default, one synchronized instance. Each
 * property reads or writes its entry by name through the base indexer and casts it to the declared
 * type. Changes stay in memory until Save is called on the instance.
 */
namespace JniorSupportTool.Properties
{
    /// <summary>
    /// The user's settings: where the main window was, and the newest version whose new-feature notes each tab has dismissed.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes of its values are thread-safe;
        /// every user of Default shares this one set of values.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// When nothing is stored for the user, the default string is converted to the property's
        /// type: "Normal" gives FormWindowState.Normal, "100, 100" a Point at (100, 100), and "939,
        /// 515" a Size 939 wide by 515 high.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState MainWindowState
        {
            // The indexer key must match the property name exactly, since the base class finds
            // each setting by its property's name; the cast fails if the stored value has another
            // type.
            get { return ((global::System.Windows.Forms.FormWindowState)(this["MainWindowState"])); }
            set { this["MainWindowState"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100, 100")]
        public global::System.Drawing.Point MainWindowLocation
        {
            get { return ((global::System.Drawing.Point)(this["MainWindowLocation"])); }
            set { this["MainWindowLocation"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("939, 515")]
        public global::System.Drawing.Size MainWindowSize
        {
            get { return ((global::System.Drawing.Size)(this["MainWindowSize"])); }
            set { this["MainWindowSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BeaconFeatureDismissVersion
        {
            get { return ((string)(this["BeaconFeatureDismissVersion"])); }
            set { this["BeaconFeatureDismissVersion"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdateFeatureDismissVersion
        {
            get { return ((string)(this["UpdateFeatureDismissVersion"])); }
            set { this["UpdateFeatureDismissVersion"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RegistryEditorFeatureDismissVersion
        {
            get { return ((string)(this["RegistryEditorFeatureDismissVersion"])); }
            set { this["RegistryEditorFeatureDismissVersion"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SnapshotFeatureDismissVersion
        {
            get { return ((string)(this["SnapshotFeatureDismissVersion"])); }
            set { this["SnapshotFeatureDismissVersion"] = value; }
        }
    }
}
