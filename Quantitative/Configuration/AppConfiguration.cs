using System.Configuration;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Configuration
{
    /// <summary>
    /// The program's configuration file (the <c>.config</c> beside its executable or library). The
    /// settings classes (<see cref="ChromSpecConfiguration"/>, <see cref="CalCurveConfiguration"/>)
    /// read their sections from it; without one they give their defaults.
    /// </summary>
    public static class AppConfiguration
    {
        private static System.Configuration.Configuration s_configuration;

        /// <summary>Opens the configuration of the executable or library at exePath.</summary>
        public static void Initialize(string exePath)
        {
            s_configuration = ConfigurationManager.OpenExeConfiguration(exePath);
        }

        /// <summary>Lets go of the configuration, writing its changed sections back first when save is true.</summary>
        public static void Cleanup(bool save)
        {
            if (save && s_configuration != null)
            {
                s_configuration.Save(ConfigurationSaveMode.Modified);
            }
            s_configuration = null;
        }

        /// <summary>A setting's value, or null when there is no configuration, section or key.</summary>
        internal static string GetSetting(string sectionName, string key)
        {
            AppSettingsSection section = s_configuration == null ? null
                : s_configuration.GetSection(sectionName) as AppSettingsSection;
            KeyValueConfigurationElement element = section == null ? null : section.Settings[key];
            return element == null ? null : element.Value;
        }

        /// <summary>A boolean setting ("true"/"false" in any case), or defaultValue.</summary>
        internal static bool GetBoolean(string sectionName, string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetSetting(sectionName, key), out value) ? value : defaultValue;
        }

        /// <summary>
        /// Copies the settings of a section of source into the open configuration, replacing the
        /// ones it already has.
        /// </summary>
        internal static void CopySection(System.Configuration.Configuration source, string sectionName)
        {
            AppSettingsSection from = source.GetSection(sectionName) as AppSettingsSection;
            if (from == null)
            {
                return;
            }
            AppSettingsSection to = s_configuration.GetSection(sectionName) as AppSettingsSection;
            if (to == null)
            {
                to = new AppSettingsSection();
                s_configuration.Sections.Add(sectionName, to);
            }
            foreach (KeyValueConfigurationElement element in from.Settings)
            {
                to.Settings.Remove(element.Key);
                to.Settings.Add(element.Key, element.Value);
            }
        }
    }
}
