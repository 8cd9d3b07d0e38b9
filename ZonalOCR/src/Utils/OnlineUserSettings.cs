using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

using ZonalOCR.Common;
using ZonalOCR.Constants;

using Util = weldeRel.Util;
using Settings = weldeRel.Settings;

namespace ZonalOCR.Utils
{
    /// <summary>
    /// Process-wide cache of online account settings, holding one string per OnlineSettingsUser id.
    /// It is backed by a SQLite table (Setting INTEGER, Value TEXT) under roaming AppData. The
    /// instance is built when the type loads, so database errors then surface as
    /// TypeInitializationException.
    /// </summary>
    public class OnlineUserSettings
    {
        private static OnlineUserSettings _instance = new OnlineUserSettings();
        public static OnlineUserSettings Instance
        {
            get { return _instance; }
        }

        private Dictionary<OnlineSettingsUser, string> _cache = new Dictionary<OnlineSettingsUser, string>();
        private object _cacheLock = new object();

        private const string tableName = "OnlineUserSettings";
        private DateTime LastUpdateFromCache;
        private string dbName
        {
            get { return GetZonalOcrUserSettingsLocation(); }
        }


        /// <summary>
        /// Every id from 0 to Count-1 gets an empty string first, which requires the enum to run
        /// from 0 with Count last. A newly created database receives these empty values. An
        /// existing one overwrites the cache from its rows.
        /// </summary>
        public OnlineUserSettings()
        {
            bool dbCreated = CreateDBAndTables();
            lock (_cacheLock)
            {
                for (int setting = 0; setting < (int)OnlineSettingsUser.Count; setting++)
                {
                    _cache.Add((OnlineSettingsUser)setting, String.Empty);
                }
            }

            if (dbCreated)
            {
                writeCacheToDB();
            }
            else
            {
                updateCacheFromDB();
            }
        }

        public string OnlineUsername
        {
            get { return GetStringValue(OnlineSettingsUser.OnlineUserName); }
            set { SetStringValue(OnlineSettingsUser.OnlineUserName, value); }
        }

        public string OnlinePassword
        {
            get { return GetStringValue(OnlineSettingsUser.OnlineUserPassword); }
            set { SetStringValue(OnlineSettingsUser.OnlineUserPassword, value); }
        }

        public string OnlineUrl
        {
            get { return GetStringValue(OnlineSettingsUser.OnlineUrl); }
            set { SetStringValue(OnlineSettingsUser.OnlineUrl, value); }
        }


        public bool IsOnline
        {
            get { return GetBoolValue(OnlineSettingsUser.IsOnline, false); }
            set { SetBoolValue(OnlineSettingsUser.IsOnline, value); }
        }

        public string OnlineAccountName
        {
            get { return GetStringValue(OnlineSettingsUser.OnlineAccountName); }
            set { SetStringValue(OnlineSettingsUser.OnlineAccountName, value); }
        }

        public string MfaToken
        {
            get { return GetStringValue(OnlineSettingsUser.OnlineMfaToken); }
            set { SetStringValue(OnlineSettingsUser.OnlineMfaToken, value); }
        }

        public string MfaIsRememeberedHash
        {
            get { return GetStringValue(OnlineSettingsUser.OnlineMfaIsRememeberedHash); }
            set { SetStringValue(OnlineSettingsUser.OnlineMfaIsRememeberedHash, value); }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, and reading it bypasses _cacheLock.
        /// </summary>
        public Dictionary<OnlineSettingsUser, string> GetAllSettings()
        {
            return _cache;
        }

        public void UpdateSettingsFromDB()
        {
            updateCacheFromDB();
        }

        /// <summary>
        // check to see if the setting is in the cache.  If it is not, 
        // then it has not been set ever.  This Throws an exceptions and the caller
        // must check to see if the exception is of type SettingsMissingException, in which case, the
        // exception can be ignored as gracefully handled without any logging.
        // 
        /// </summary>
        /// <param name="uSetting"></param>
        /// <returns></returns>
        private string GetStringValue(OnlineSettingsUser uSetting)
        {
            lock (_cacheLock)
            {
                if (_cache.ContainsKey(uSetting))
                {
                    return _cache[uSetting];
                }
            }
            // Every id below Count has a key after the constructor, so this throw is reached only
            // for other values.
            throw new Settings.SettingMissingException();
        }

        /// <summary>
        /// this method now does not need to do a try/catch to check if the setting is or is not in the cache.
        /// aSince it is now initialized in the constructor.
        /// </summary>
        /// <param name="uSetting"></param>
        /// <param name="value"></param>
        private void SetStringValue(OnlineSettingsUser uSetting, string value)
        {
            lock (_cacheLock)
            {
                _cache[uSetting] = value;
            }
        }

        /// <summary>
        // check to see if the setting is in the cache.  If it is not, 
        // then it has not been set ever.  This Throws an exceptions and the caller
        // must check to see if the exception is of type SettingsMissingException, in which case, the
        // exception can be ignored as gracefully handled without any logging.
        // an alternative method would be to use the returnIfMissing but this would hid the fact that
        // the caller did not set this value.
        /// </summary>
        /// <param name="settingID"></param>
        /// <param name="returnIfMissing"></param>
        /// <returns></returns>
        private bool GetBoolValue(OnlineSettingsUser setting, bool returnIfMissing)
        {
            lock (_cacheLock)
            {
                if (_cache.ContainsKey(setting))
                {
                    // Null or empty text returns the default. Unparseable text returns false, not
                    // the default, because TryParse sets its out value to false on failure: with a
                    // default of true, a stored "abc" yields false.
                    if (!String.IsNullOrEmpty(_cache[setting]))
                    { bool.TryParse(_cache[setting], out returnIfMissing); }
                    return returnIfMissing;
                }
            }
            throw new Settings.SettingMissingException();
        }

        /// <summary>
        /// this method now does not need to do a try/catch to check if the setting is or is not in the cache.
        /// Since it is now initialized in the constructor.
        /// </summary>
        /// <param name="uSetting"></param>
        /// <param name="value"></param>
        private void SetBoolValue(OnlineSettingsUser setting, bool value)
        {
            lock (_cacheLock)
            {
                _cache[setting] = value.ToString();
            }
        }

        /// <summary>
        /// Built fresh on every access and passed as the database name to SQLiteSharedDAO.
        /// </summary>
        private string GetZonalOcrUserSettingsLocation()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                "sybeLix Zonal OCR\\UserSettings");
        }

        /// <summary>
        /// Returns null when no row matches.
        /// </summary>
        private string getSettingValueFromDB(OnlineSettingsUser setting)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Util.SQLiteSharedDAO.CreateSQLiteConnectionString(tableName, false, dbName)))
            {
                conn.Open();
                using (SQLiteCommand getCommand = new SQLiteCommand(conn))
                {
                    getCommand.CommandText = String.Format(
                                            @"SELECT Value FROM {0}
                                            WHERE Setting = @Setting", tableName);

                    getCommand.Parameters.Add(new SQLiteParameter("@Setting", setting));

                    return (string)getCommand.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Replaces the whole table with the cache in one transaction, so a failure partway rolls
        /// back and the old rows stay. Keys are written as ints to match the Setting INTEGER
        /// column. The lock keeps the cache from changing mid-write.
        /// </summary>
        private void writeCacheToDB()
        {
            using (SQLiteConnection conn = new SQLiteConnection(Util.SQLiteSharedDAO.CreateSQLiteConnectionString(tableName, false, dbName)))
            {
                conn.Open();
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    using (SQLiteCommand insertCommand = new SQLiteCommand(conn))
                    {
                        insertCommand.CommandText = string.Format("DELETE FROM {0}", tableName);
                        insertCommand.ExecuteNonQuery();

                        insertCommand.CommandText = String.Format(
                                                @"INSERT INTO {0} (Setting, Value)
                                                VALUES (@Setting, @Value);", tableName);

                        var setting = new SQLiteParameter("@Setting");
                        insertCommand.Parameters.Add(setting);
                        var value = new SQLiteParameter("@Value");
                        insertCommand.Parameters.Add(value);

                        lock (_cacheLock)
                        {
                            foreach (var item in _cache)
                            {
                                setting.Value = (int)item.Key;
                                value.Value = item.Value;
                                insertCommand.ExecuteNonQuery();
                            }
                        }
                    }

                    trans.Commit();
                }
            }
        }

        public void UpdateRememberMeFlagInUserSettings(bool value)
        {

            using (SQLiteConnection conn = new SQLiteConnection(Util.SQLiteSharedDAO.CreateSQLiteConnectionString(tableName, false, dbName)))
            {
                conn.Open();
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    using (SQLiteCommand updateCommand = new SQLiteCommand(conn))
                    {
                        updateCommand.CommandText = "UPDATE UserSettings set Value = @Value where Setting = @Setting;";

                        var setting = new SQLiteParameter("@Setting");
                        updateCommand.Parameters.Add(setting);
                        var dbvalue = new SQLiteParameter("@Value");
                        updateCommand.Parameters.Add(dbvalue);

                        setting.Value = (int)OnlineSettingsUser.RememberMeFlag;
                        dbvalue.Value = value.ToString();
                        updateCommand.ExecuteNonQuery();
                    }

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Writes only the IsOnline row and sets the cached IsOnline value to match, so IsOnline
        /// and a later SaveSettingsToDisk both use the new value.
        /// </summary>
        public void UpdateOnlineFlag(bool value)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Util.SQLiteSharedDAO.CreateSQLiteConnectionString(tableName, false, dbName)))
            {
                conn.Open();
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    using (SQLiteCommand updateCommand = new SQLiteCommand(conn))
                    {
                        updateCommand.CommandText = String.Format(
                                                @"UPDATE {0} set Value = @Value where Setting = @Setting;", tableName);

                        var setting = new SQLiteParameter("@Setting");
                        updateCommand.Parameters.Add(setting);
                        var dbvalue = new SQLiteParameter("@Value");
                        updateCommand.Parameters.Add(dbvalue);

                        setting.Value = (int)OnlineSettingsUser.IsOnline;
                        dbvalue.Value = value.ToString();
                        updateCommand.ExecuteNonQuery();
                    }

                    trans.Commit();
                    SetBoolValue(OnlineSettingsUser.IsOnline, value);
                }
            }
        }

        private void updateCacheFromDB()
        {
            updateCacheFromDB(false);
        }

        private void updateCacheFromDB(bool forceRefresh)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Util.SQLiteSharedDAO.CreateSQLiteConnectionString(tableName, false, dbName)))
            {
                conn.Open();
                using (SQLiteCommand getCommand = new SQLiteCommand(conn))
                {
                    getCommand.CommandText = String.Format(
                                            @"SELECT Value FROM {0}
                                            WHERE Setting = @Setting", tableName);

                    var setting = new SQLiteParameter("@Setting");
                    getCommand.Parameters.Add(setting);

                    lock (_cacheLock)
                    {
                        // Ids with no row become null in the cache, not empty. GetStringValue then
                        // returns null and GetBoolValue returns its default.
                        for (int setting_id = 0; setting_id < (int)OnlineSettingsUser.Count; setting_id++)
                        {
                            setting.Value = setting_id;
                            string val = getCommand.ExecuteScalar() as string;
                            _cache[(OnlineSettingsUser)setting_id] = val;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the database was newly created, as reported by SQLiteSharedDAO. The
        /// stored version is rewritten whenever it differs from "16.3.215", whether that value is
        /// older or newer.
        /// </summary>
        private bool CreateDBAndTables()
        {
            bool dbCreated = Util.SQLiteSharedDAO.CreateDBAndTables(false, false, dbName, tableName,
                new string[]{tableName, "Setting INTEGER, Value TEXT"});
            Util.SQLiteSharedDAO.CreateSystemStateTable(tableName, dbName, false);

            // Update the dbversion in the db
            if (Util.SQLiteSharedDAO.GetDatabaseVersion(dbName, tableName, false) != "16.3.215")
            {
                Util.SQLiteSharedDAO.SetDatabaseVersion(dbName, tableName, "16.3.215", false);
            }

            return dbCreated;
        }

        /// <summary>
        /// Setters change only memory; this writes every cached value to the database.
        /// </summary>
        public void SaveSettingsToDisk()
        {
            writeCacheToDB();
        }
    }
}
