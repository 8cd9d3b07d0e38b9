using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Settings;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Reads and changes single server settings through the settings XML that ServerSettings
    /// exchanges with the server (ServerSettings/Settings/Setting e="key", base64 value), for
    /// the OCR and full-text settings that ServerSettings has no property for. Save sends the
    /// whole set back with the given settings type.
    /// </summary>
    internal class ServerSettingsValues
    {
        private readonly XDocument _xml;

        public ServerSettingsValues()
        {
            _xml = XDocument.Parse(ServerSettings.Instance.ToXML());
        }

        private XElement Find(SettingsServer key)
        {
            string e = ((int)key).ToString();
            return _xml.Root.Element("Settings").Elements("Setting").FirstOrDefault(s => (string)s.Attribute("e") == e);
        }

        public string GetString(SettingsServer key)
        {
            XElement setting = Find(key);
            if (setting == null)
                return null;
            try
            {
                return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(setting.Value));
            }
            catch (FormatException)
            {
                return setting.Value;
            }
        }

        public bool GetBool(SettingsServer key)
        {
            bool value;
            return bool.TryParse(GetString(key), out value) && value;
        }

        public int GetInt(SettingsServer key, int returnIfMissing)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : returnIfMissing;
        }

        public void Set(SettingsServer key, object value)
        {
            string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            string encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
            XElement setting = Find(key);
            if (setting == null)
                _xml.Root.Element("Settings").Add(new XElement("Setting", new XAttribute("e", ((int)key).ToString()), encoded));
            else
                setting.Value = encoded;
        }

        /// <summary>
        /// Sends the settings to the server and reloads the cached ServerSettings.
        /// </summary>
        public bool Save(ServerTasksClient client, AldenoServerSettingsType type)
        {
            bool saved = client.ServerSaveSettings(_xml.ToString(), type, false);
            if (saved)
                ServerSettings.RefreshFromServer();
            return saved;
        }
    }
}
