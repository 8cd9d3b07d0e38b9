using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.Util;

namespace weldeRel.Settings
{
    /// <summary>
    /// A cache of one server instance's settings (the SettingsServer keys), as the server hands
    /// them out with ServerGetSettings and takes them back with ServerSaveSettings. One instance
    /// is kept per server port; Instance is the one of the server the user last signed in to.
    ///
    /// The KeyEnabled* flags are the licensed features the server stores for its registration and
    /// feature keys; they are only read and written here, never granted here.
    /// </summary>
    public class ServerSettings
    {
        private static readonly Dictionary<int, ServerSettings> _instances = new Dictionary<int, ServerSettings>();
        private static readonly object _instancesLock = new object();

        private readonly Dictionary<SettingsServer, string> _cache = new Dictionary<SettingsServer, string>();
        private readonly object _cacheLock = new object();

        /// <summary>
        /// Builds the cache from the XML that ServerGetSettings returns.
        /// </summary>
        public ServerSettings(string xml)
        {
            PopulateFromXML(xml);
        }

        #region Instances
        /// <summary>
        /// Settings by server port.
        /// </summary>
        public static Dictionary<int, ServerSettings> Instances
        {
            get { return _instances; }
        }

        /// <summary>
        /// The settings of the server last signed in to; the first one loaded when that port has
        /// none. Null before any server settings were loaded.
        /// </summary>
        public static ServerSettings Instance
        {
            get
            {
                lock (_instancesLock)
                {
                    ServerSettings settings;
                    var server = UserSettings.Instance.MostRecentServer;
                    if (server != null && _instances.TryGetValue(server.Port, out settings))
                    {
                        return settings;
                    }
                    return _instances.Values.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// The settings of the server instance listening on port; Instance when that port has none.
        /// </summary>
        public static ServerSettings GetInstance(int port)
        {
            lock (_instancesLock)
            {
                ServerSettings settings;
                if (_instances.TryGetValue(port, out settings))
                {
                    return settings;
                }
            }
            return Instance;
        }

        /// <summary>
        /// Adds settings under the port they name (ActiveTCPPort, else TCPListeningPort, else the
        /// most recent server's port).
        /// </summary>
        public static void AddInstance(ServerSettings settings)
        {
            int port = settings.GetInt(SettingsServer.ActiveTCPPort, 0);
            if (port == 0)
            {
                port = settings.GetInt(SettingsServer.TCPListeningPort, 0);
            }
            if (port == 0 && UserSettings.Instance.MostRecentServer != null)
            {
                port = UserSettings.Instance.MostRecentServer.Port;
            }
            lock (_instancesLock)
            {
                _instances[port] = settings;
            }
        }

        /// <summary>
        /// Loads the most recent server's settings again, replacing the cached ones.
        /// </summary>
        public static void RefreshFromServer()
        {
            var server = UserSettings.Instance.MostRecentServer;
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                var settings = new ServerSettings(client.ServerGetSettings(server.Port));
                lock (_instancesLock)
                {
                    _instances[server.Port] = settings;
                }
            }
        }
        #endregion

        #region Load and save
        /// <summary>
        /// Reads these settings again from the server.
        /// </summary>
        public void PopulateCacheFromDB()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                PopulateFromXML(client.ServerGetSettings(UserSettings.Instance.MostRecentServer.Port));
            }
        }

        /// <summary>
        /// Sends these settings to the server. untrackedAuditLogs tells the server that audit
        /// tracking was just turned off.
        /// </summary>
        public bool SaveSettingsToServer(bool untrackedAuditLogs)
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                return client.ServerSaveSettings(ToXML(), AldenoServerSettingsType.ServerSettings, untrackedAuditLogs);
            }
        }

        /// <summary>
        /// The settings as &lt;ServerSettings&gt;&lt;Settings&gt;&lt;Setting e="key"&gt;base64 value&lt;/Setting&gt;…,
        /// the form UserSettings uses for its server copy.
        /// </summary>
        public string ToXML()
        {
            var settings = new XElement("Settings");
            lock (_cacheLock)
            {
                foreach (KeyValuePair<SettingsServer, string> setting in _cache)
                {
                    byte[] b = System.Text.Encoding.UTF8.GetBytes(setting.Value ?? string.Empty);
                    settings.Add(new XElement("Setting", new XAttribute("e", ((int)setting.Key).ToString()), Convert.ToBase64String(b)));
                }
            }
            return new XDocument(new XElement("ServerSettings", settings)).ToString();
        }

        private void PopulateFromXML(string xml)
        {
            lock (_cacheLock)
            {
                _cache.Clear();
                if (String.IsNullOrEmpty(xml))
                {
                    return;
                }
                XElement settings = XDocument.Parse(xml).Root.Element("Settings");
                if (settings == null)
                {
                    return;
                }
                foreach (XElement setting in settings.Elements("Setting"))
                {
                    var key = (SettingsServer)Int32.Parse(setting.Attribute("e").Value);
                    try
                    {
                        _cache[key] = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(setting.Value));
                    }
                    catch (FormatException)
                    {
                        _cache[key] = setting.Value;
                    }
                }
            }
        }
        #endregion

        #region Licence and features
        public string LicenseKey
        {
            get { return GetString(SettingsServer.LicenseKey); }
            set { SetString(SettingsServer.LicenseKey, value); }
        }

        /// <summary>
        /// The registration key without its dashes, the form the subscription key is bound to.
        /// </summary>
        public string LicenseKeyNoDash
        {
            get { return (LicenseKey ?? String.Empty).Replace("-", String.Empty); }
        }

        /// <summary>
        /// The feature keys, comma separated.
        /// </summary>
        public string FeatureKeys
        {
            get { return GetString(SettingsServer.FeatureKeys) ?? String.Empty; }
            set { SetString(SettingsServer.FeatureKeys, value); }
        }

        /// <summary>
        /// Each feature key with the feature it unlocks and whether it is valid for the
        /// registration key.
        /// </summary>
        public List<AldenoFeatureKeyClientDecorator> FetureKeyDecorators
        {
            get { return AldenoFeatureKeyClientDecorator.FromKeys(FeatureKeys, LicenseKey); }
        }

        public string SubscriptionKey
        {
            get { return GetString(SettingsServer.SubscriptionKey); }
            set { SetString(SettingsServer.SubscriptionKey, value); }
        }

        public int ClientLicenses
        {
            get { return GetInt(SettingsServer.ClientLicenses, 0); }
            set { SetValue(SettingsServer.ClientLicenses, value); }
        }

        public int ZonalLicenses
        {
            get { return GetInt(SettingsServer.ZonalLicenses, 0); }
            set { SetValue(SettingsServer.ZonalLicenses, value); }
        }

        public List<long> ZonalUserIds
        {
            get { return GetLongList(SettingsServer.ZonalUserIds); }
            set { SetLongList(SettingsServer.ZonalUserIds, value); }
        }

        public int QuickBooksLicensesCount
        {
            get { return GetInt(SettingsServer.QuickBooksLicenses, 0); }
            set { SetValue(SettingsServer.QuickBooksLicenses, value); }
        }

        public List<long> QuickBooksUserIds
        {
            get { return GetLongList(SettingsServer.QuickBooksUserIds); }
            set { SetLongList(SettingsServer.QuickBooksUserIds, value); }
        }

        public int AutomatedWorkflowLicensesCount
        {
            get { return GetInt(SettingsServer.AutomatedWorkflowLicenses, 0); }
            set { SetValue(SettingsServer.AutomatedWorkflowLicenses, value); }
        }

        public List<long> AutomatedWorkflowUserIds
        {
            get { return GetLongList(SettingsServer.AutomatedWorkflowUserIds); }
            set { SetLongList(SettingsServer.AutomatedWorkflowUserIds, value); }
        }

        public bool KeyEnabledOCR120K { get { return GetBool(SettingsServer.KeyEnabledOCR120K); } set { SetValue(SettingsServer.KeyEnabledOCR120K, value); } }
        public bool KeyEnabledOCR300K { get { return GetBool(SettingsServer.KeyEnabledOCR300K); } set { SetValue(SettingsServer.KeyEnabledOCR300K, value); } }
        public bool KeyEnabledOCR600K { get { return GetBool(SettingsServer.KeyEnabledOCR600K); } set { SetValue(SettingsServer.KeyEnabledOCR600K, value); } }
        public bool KeyEnabledOCR12M { get { return GetBool(SettingsServer.KeyEnabledOCR12M); } set { SetValue(SettingsServer.KeyEnabledOCR12M, value); } }
        public bool KeyEnabledOCR18M { get { return GetBool(SettingsServer.KeyEnabledOCR18M); } set { SetValue(SettingsServer.KeyEnabledOCR18M, value); } }
        public bool KeyEnabledOCR24M { get { return GetBool(SettingsServer.KeyEnabledOCR24M); } set { SetValue(SettingsServer.KeyEnabledOCR24M, value); } }
        public bool KeyEnabledLogging { get { return GetBool(SettingsServer.KeyEnabledLogging); } set { SetValue(SettingsServer.KeyEnabledLogging, value); } }
        public bool KeyEnabledEncryptionFiles { get { return GetBool(SettingsServer.KeyEnabledEncryptionFiles); } set { SetValue(SettingsServer.KeyEnabledEncryptionFiles, value); } }
        public bool KeyEnabledEvrinix { get { return GetBool(SettingsServer.KeyEnabledEvrinix); } set { SetValue(SettingsServer.KeyEnabledEvrinix, value); } }
        public bool KeyEnabledXLink { get { return GetBool(SettingsServer.KeyEnabledXLink); } set { SetValue(SettingsServer.KeyEnabledXLink, value); } }
        public bool KeyEnabledRetention { get { return GetBool(SettingsServer.KeyEnabledRetention); } set { SetValue(SettingsServer.KeyEnabledRetention, value); } }
        public bool KeyEnabledWorkflow { get { return GetBool(SettingsServer.KeyEnabledWorkflow); } set { SetValue(SettingsServer.KeyEnabledWorkflow, value); } }
        public bool KeyEnabledHIPAACompliance { get { return GetBool(SettingsServer.KeyEnabledHIPAACompliance); } set { SetValue(SettingsServer.KeyEnabledHIPAACompliance, value); } }
        public bool KeyEnabledActiveDirectory { get { return GetBool(SettingsServer.KeyEnabledActiveDirectory); } set { SetValue(SettingsServer.KeyEnabledActiveDirectory, value); } }
        public bool KeyEnabledZonalOCR { get { return GetBool(SettingsServer.KeyEnabledZonalOCR); } set { SetValue(SettingsServer.KeyEnabledZonalOCR, value); } }
        public bool KeyEnabledQuickBooks { get { return GetBool(SettingsServer.KeyEnabledQuickBooks); } set { SetValue(SettingsServer.KeyEnabledQuickBooks, value); } }
        public bool KeyEnabledFishbowl { get { return GetBool(SettingsServer.KeyEnabledFishbowl); } set { SetValue(SettingsServer.KeyEnabledFishbowl, value); } }
        public bool KeyEnabledAWorkflow { get { return GetBool(SettingsServer.KeyEnabledAWorkflow); } set { SetValue(SettingsServer.KeyEnabledAWorkflow, value); } }
        public bool KeyEnabledAutomatedWorkflow { get { return GetBool(SettingsServer.KeyEnabledAutomatedWorkflow); } set { SetValue(SettingsServer.KeyEnabledAutomatedWorkflow, value); } }
        public bool KeyEnabledRBSecurity { get { return GetBool(SettingsServer.KeyEnabledRBSecurity); } set { SetValue(SettingsServer.KeyEnabledRBSecurity, value); } }
        public bool KeyEnabledVersioning { get { return GetBool(SettingsServer.KeyEnabledVersioning); } set { SetValue(SettingsServer.KeyEnabledVersioning, value); } }
        public bool KeyEnabledAlerts { get { return GetBool(SettingsServer.KeyEnabledAlerts); } set { SetValue(SettingsServer.KeyEnabledAlerts, value); } }
        public bool KeyEnabledSQLServer { get { return GetBool(SettingsServer.KeyEnabledSQLServer); } set { SetValue(SettingsServer.KeyEnabledSQLServer, value); } }

        /// <summary>
        /// The workflow of earlier versions comes with the workflow feature.
        /// </summary>
        public bool LegacyWorkflowAvailable
        {
            get { return KeyEnabledWorkflow; }
        }

        /// <summary>
        /// Automated workflow needs the feature and one of its seats assigned to the user.
        /// </summary>
        public bool AutomatedWorkflowAvailable(long userId)
        {
            return KeyEnabledAutomatedWorkflow && AutomatedWorkflowUserIds.Contains(userId);
        }

        /// <summary>
        /// Audit logs are written only with the HIPAA compliance feature and tracking turned on.
        /// </summary>
        public bool CanTrackAuditLogs()
        {
            return KeyEnabledHIPAACompliance && TrackUserActionsInAuditLogs;
        }
        #endregion

        #region Server
        public string ServerName
        {
            get { return GetString(SettingsServer.ServerName); }
            set { SetString(SettingsServer.ServerName, value); }
        }

        public string ServerVersion
        {
            get { return GetString(SettingsServer.ServerVersion); }
            set { SetString(SettingsServer.ServerVersion, value); }
        }

        public string ServerId
        {
            get { return GetString(SettingsServer.ServerId); }
            set { SetString(SettingsServer.ServerId, value); }
        }

        public bool ServerValid
        {
            get { return GetBool(SettingsServer.ServerValid); }
            set { SetValue(SettingsServer.ServerValid, value); }
        }

        public bool OcrEnabled
        {
            get { return GetBool(SettingsServer.OcrEnabled); }
            set { SetValue(SettingsServer.OcrEnabled, value); }
        }

        public int ItemsReturnedFromServerLimit
        {
            get { return GetInt(SettingsServer.ItemsReturnedLimit, 0); }
            set { SetValue(SettingsServer.ItemsReturnedLimit, value); }
        }

        public string NewCabinetDefaultDir
        {
            get { return GetString(SettingsServer.NewCabinetDefaultDir); }
            set { SetString(SettingsServer.NewCabinetDefaultDir, value); }
        }

        public bool InheritOnlyParentDirectoryPermissions
        {
            get { return GetBool(SettingsServer.InheritOnlyParentDirectoryPermissions); }
            set { SetValue(SettingsServer.InheritOnlyParentDirectoryPermissions, value); }
        }

        public bool TrackUserActionsInAuditLogs
        {
            get { return GetBool(SettingsServer.TrackUserActionsInAuditLogs); }
            set { SetValue(SettingsServer.TrackUserActionsInAuditLogs, value); }
        }

        public bool AllowEvrinixDefaultCounties
        {
            get { return GetBool(SettingsServer.AllowEvrinixDefaultCounties); }
            set { SetValue(SettingsServer.AllowEvrinixDefaultCounties, value); }
        }

        public string LastUsedImportDomain
        {
            get { return GetString(SettingsServer.LastUsedImportDomain); }
            set { SetString(SettingsServer.LastUsedImportDomain, value); }
        }

        public AldenoPreviewProvider SelectedPreviewProvider
        {
            get { return GetEnum(SettingsServer.SelectedPreviewProvider, AldenoPreviewProvider.Adobe); }
            set { SetValue(SettingsServer.SelectedPreviewProvider, (int)value); }
        }

        public bool TeldarixMigrationCompleted
        {
            get { return GetBool(SettingsServer.TeldarixMigrationCompleted); }
            set { SetValue(SettingsServer.TeldarixMigrationCompleted, value); }
        }

        public bool TeldarixMigrationInProgress
        {
            get { return GetBool(SettingsServer.TeldarixMigrationInProgress); }
            set { SetValue(SettingsServer.TeldarixMigrationInProgress, value); }
        }

        public bool ShareFileAccount
        {
            get { return GetBool(SettingsServer.ShareFileAccount); }
            set { SetValue(SettingsServer.ShareFileAccount, value); }
        }

        public string AccpacFolderPath
        {
            get { return GetString(SettingsServer.AccpacFolderPath); }
            set { SetString(SettingsServer.AccpacFolderPath, value); }
        }

        public long AccpacApProfileId
        {
            get { return GetLong(SettingsServer.AccpacApProfileId, -1); }
            set { SetValue(SettingsServer.AccpacApProfileId, value); }
        }

        public long LegacyDrawerProfileId
        {
            get { return GetLong(SettingsServer.LegacyDrawerProfileId, -1); }
            set { SetValue(SettingsServer.LegacyDrawerProfileId, value); }
        }

        /// <summary>
        /// Profile attribute id → legacy drawer field, stored as "id=field;id=field".
        /// </summary>
        public Dictionary<long, DrawerField> LegacyDrawerAttributeMappings
        {
            get
            {
                var mappings = new Dictionary<long, DrawerField>();
                string value = GetString(SettingsServer.LegacyDrawerAttributeMappings);
                if (!String.IsNullOrEmpty(value))
                {
                    foreach (string pair in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] parts = pair.Split('=');
                        long id;
                        DrawerField field;
                        if (parts.Length == 2 && long.TryParse(parts[0], out id) && Enum.TryParse(parts[1], out field))
                        {
                            mappings[id] = field;
                        }
                    }
                }
                return mappings;
            }
            set
            {
                SetString(SettingsServer.LegacyDrawerAttributeMappings,
                    value == null ? null : String.Join(";", value.Select(m => m.Key + "=" + m.Value)));
            }
        }
        #endregion

        #region Passwords
        public int MinimumPasswordLength
        {
            get { return GetInt(SettingsServer.MinimumPasswordLegnth, 0); }
            set { SetValue(SettingsServer.MinimumPasswordLegnth, value); }
        }

        public int NumberOfDaysPasswordIsValid
        {
            get { return GetInt(SettingsServer.NumberOfDaysPasswordIsValid, 0); }
            set { SetValue(SettingsServer.NumberOfDaysPasswordIsValid, value); }
        }

        public bool ForcePasswordChange
        {
            get { return GetBool(SettingsServer.ForcePasswordChange); }
            set { SetValue(SettingsServer.ForcePasswordChange, value); }
        }

        public bool RequireNumbersInPassword
        {
            get { return GetBool(SettingsServer.RequireNumbersInPassword); }
            set { SetValue(SettingsServer.RequireNumbersInPassword, value); }
        }

        public bool RequireNonAlphaNumericInPassword
        {
            get { return GetBool(SettingsServer.RequireNoneAlphaNumericInPassword); }
            set { SetValue(SettingsServer.RequireNoneAlphaNumericInPassword, value); }
        }
        #endregion

        #region Databases
        public AldenoDatabaseProviderSelection SelectedDatabaseProvider
        {
            get { return GetEnum(SettingsServer.SelectedDatabaseProvider, AldenoDatabaseProviderSelection.SQLite); }
            set { SetValue(SettingsServer.SelectedDatabaseProvider, (int)value); }
        }

        public int SelectedDatabaseProviderInt
        {
            get { return (int)SelectedDatabaseProvider; }
        }

        public string MsSqlServerAddress { get { return GetString(SettingsServer.MsSqlServerAddress); } set { SetString(SettingsServer.MsSqlServerAddress, value); } }
        public string MsSqlServerDatabaseName { get { return GetString(SettingsServer.MsSqlServerDatabaseName); } set { SetString(SettingsServer.MsSqlServerDatabaseName, value); } }
        public bool MsSqlIntegratedAuthentication { get { return GetBool(SettingsServer.MsSqlIntegratedAuthentication); } set { SetValue(SettingsServer.MsSqlIntegratedAuthentication, value); } }
        public string MsSqlUserName { get { return GetString(SettingsServer.MsSqlUserName); } set { SetString(SettingsServer.MsSqlUserName, value); } }
        public string MsSqlUserPassword { get { return GetString(SettingsServer.MsSqlUserPassword); } set { SetString(SettingsServer.MsSqlUserPassword, value); } }
        public bool MsSqlUseCustomConnectionString { get { return GetBool(SettingsServer.MsSqlUseCustomConnectionString); } set { SetValue(SettingsServer.MsSqlUseCustomConnectionString, value); } }
        public string MsSqlCustomConnectionString { get { return GetString(SettingsServer.MsSqlCustomConnectionString); } set { SetString(SettingsServer.MsSqlCustomConnectionString, value); } }

        public int WorkflowServerPort { get { return GetInt(SettingsServer.WorkflowServerPort, 0); } set { SetValue(SettingsServer.WorkflowServerPort, value); } }
        public string WorkflowMsSqlServerAddress { get { return GetString(SettingsServer.WorkflowMsSqlServerAddress); } set { SetString(SettingsServer.WorkflowMsSqlServerAddress, value); } }
        public string WorkflowMsSqlServerDatabaseName { get { return GetString(SettingsServer.WorkflowMsSqlServerDatabaseName); } set { SetString(SettingsServer.WorkflowMsSqlServerDatabaseName, value); } }
        public bool WorkflowMsSqlIntegratedAuthentication { get { return GetBool(SettingsServer.WorkflowMsSqlIntegratedAuthentication); } set { SetValue(SettingsServer.WorkflowMsSqlIntegratedAuthentication, value); } }
        public string WorkflowMsSqlUserName { get { return GetString(SettingsServer.WorkflowMsSqlUserName); } set { SetString(SettingsServer.WorkflowMsSqlUserName, value); } }
        public string WorkflowMsSqlUserPassword { get { return GetString(SettingsServer.WorkflowMsSqlUserPassword); } set { SetString(SettingsServer.WorkflowMsSqlUserPassword, value); } }
        public bool WorkflowMsSqlUseCustomConnectionString { get { return GetBool(SettingsServer.WorkflowMsSqlUseCustomConnectionString); } set { SetValue(SettingsServer.WorkflowMsSqlUseCustomConnectionString, value); } }
        public string WorkflowMsSqlCustomConnectionString { get { return GetString(SettingsServer.WorkflowMsSqlCustomConnectionString); } set { SetString(SettingsServer.WorkflowMsSqlCustomConnectionString, value); } }
        #endregion

        #region File encryption keys
        /// <summary>
        /// The server's file encryption keys (UserProvidedCryptKey) as
        /// &lt;Keys&gt;&lt;Key Index="n" Key="base64" IV="base64"/&gt;…; a document records the index of the key
        /// it was written with, and new documents use the highest one.
        /// </summary>
        public int ActiveCryptIndex
        {
            get
            {
                var keys = CryptKeys();
                return keys.Count == 0 ? 0 : keys.Keys.Max();
            }
        }

        public byte[] GetKey
        {
            get { return GetKeyArray(ActiveCryptIndex); }
        }

        public byte[] GetIV
        {
            get { return GetIVArray(ActiveCryptIndex); }
        }

        public byte[] GetKeyArray(int cryptIndex)
        {
            return CryptKey(cryptIndex).Item1;
        }

        public byte[] GetIVArray(int cryptIndex)
        {
            return CryptKey(cryptIndex).Item2;
        }

        private Tuple<byte[], byte[]> CryptKey(int cryptIndex)
        {
            Tuple<byte[], byte[]> key;
            if (!CryptKeys().TryGetValue(cryptIndex, out key))
            {
                throw new InvalidOperationException(String.Format("The server has no file encryption key {0}.", cryptIndex));
            }
            return key;
        }

        private Dictionary<int, Tuple<byte[], byte[]>> CryptKeys()
        {
            var keys = new Dictionary<int, Tuple<byte[], byte[]>>();
            string value = GetString(SettingsServer.UserProvidedCryptKey);
            if (!String.IsNullOrEmpty(value))
            {
                foreach (XElement key in XElement.Parse(value).Elements("Key"))
                {
                    keys[(int)key.Attribute("Index")] = Tuple.Create(
                        Convert.FromBase64String((string)key.Attribute("Key")),
                        Convert.FromBase64String((string)key.Attribute("IV")));
                }
            }
            return keys;
        }
        #endregion

        #region Cache access
        private string GetString(SettingsServer key)
        {
            lock (_cacheLock)
            {
                string value;
                return _cache.TryGetValue(key, out value) ? value : null;
            }
        }

        private void SetString(SettingsServer key, string value)
        {
            lock (_cacheLock)
            {
                _cache[key] = value;
            }
        }

        private void SetValue(SettingsServer key, object value)
        {
            SetString(key, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        private bool GetBool(SettingsServer key)
        {
            bool value;
            return Boolean.TryParse(GetString(key), out value) && value;
        }

        private int GetInt(SettingsServer key, int returnIfMissing)
        {
            int value;
            return Int32.TryParse(GetString(key), out value) ? value : returnIfMissing;
        }

        private long GetLong(SettingsServer key, long returnIfMissing)
        {
            long value;
            return Int64.TryParse(GetString(key), out value) ? value : returnIfMissing;
        }

        private T GetEnum<T>(SettingsServer key, T returnIfMissing) where T : struct
        {
            int value;
            return Int32.TryParse(GetString(key), out value) && Enum.IsDefined(typeof(T), value) ? (T)Enum.ToObject(typeof(T), value) : returnIfMissing;
        }

        private List<long> GetLongList(SettingsServer key)
        {
            var list = new List<long>();
            string value = GetString(key);
            if (!String.IsNullOrEmpty(value))
            {
                foreach (string id in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    long parsed;
                    if (Int64.TryParse(id, out parsed))
                    {
                        list.Add(parsed);
                    }
                }
            }
            return list;
        }

        private void SetLongList(SettingsServer key, List<long> value)
        {
            SetString(key, value == null ? null : String.Join(",", value));
        }
        #endregion
    }
}
