/*
 * Reads and writes appSettings entries in the configuration file of the executing assembly, which
 * is opened once on first use and then cached in a static field. Get returns null for a missing
 * key. Save adds or updates the entry and writes only the modified sections back to disk.
 */
using System.Configuration;
using System.Reflection;

namespace ZonalOCR.Helpers
{
    public class ApplicationSettingsHelper
    {
        private static Configuration config;

        public static Configuration Config
        {
            get
            {
                if (config == null)
                {
                    config = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                }
                return config;
            }
        }

        public static string Get(string key)
        {
            KeyValueConfigurationElement el = Config.AppSettings.Settings[key];
            if (el == null)
            {
                return null;
            }
            return el.Value;
        }

        public static void Save(string key, string value)
        {
            KeyValueConfigurationElement el = Config.AppSettings.Settings[key];
            if (el == null)
            {
                Config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                el.Value = value;
            }
            // Uses the field directly; the Config reads above have already set it, so it is not
            // null here.
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
