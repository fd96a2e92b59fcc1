namespace CyroRio.Properties
{
    /// <summary>
    /// User settings, kept per user by the default settings provider. Save() writes them.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance =
            ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        public Settings()
        {
            SettingsSaving += Settings_SettingsSaving;
        }

        // Mono saves a string setting that still holds its default as empty. Every setting is
        // given its own value first, so each is written as it is.
        private void Settings_SettingsSaving(object sender, global::System.ComponentModel.CancelEventArgs e)
        {
            foreach (global::System.Configuration.SettingsProperty p in Properties)
                this[p.Name] = this[p.Name];
        }

        /// <summary>The map scale denominator: 1000 means 1:1000.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public double CurrentMapScale
        {
            get { return ((double)(this["CurrentMapScale"])); }
            set { this["CurrentMapScale"] = value; }
        }

        /// <summary>True: the checks also look at objects on frozen layers.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ControlFrozenLayers
        {
            get { return ((bool)(this["ControlFrozenLayers"])); }
            set { this["ControlFrozenLayers"] = value; }
        }

        /// <summary>True: the checks also look at objects on layers that are off.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ControlOffLayers
        {
            get { return ((bool)(this["ControlOffLayers"])); }
            set { this["ControlOffLayers"] = value; }
        }

        /// <summary>True: after each check step the user is asked whether to go on.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool StepByStepControl
        {
            get { return ((bool)(this["StepByStepControl"])); }
            set { this["StepByStepControl"] = value; }
        }

        /// <summary>Layers of the other features checked against contours, one name a line.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Road\r\nRailway")]
        public string OtherFeaturesList
        {
            get { return ((string)(this["OtherFeaturesList"])); }
            set { this["OtherFeaturesList"] = value; }
        }
    }
}
