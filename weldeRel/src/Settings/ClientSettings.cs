/*
 * Keeps the client's settings as strings in an in-memory dictionary, backed by a SQLite table of
 * integer keys and text values, and shares them through one instance. Construction fills every key
 * with an empty string and makes sure the database, its system state table and its version exist.
 * It then inserts rows for any keys that have none and, when the database already existed, reloads
 * every key from the table. Typed properties parse the cached text on each read and fall back to a
 * default when it is empty. Setters change the cache first, then write that one row or every row.
 * Every connection is built from GetSybeLixDataDir(), not from the DatabasePath setting.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using weldeRel.Util;
using weldeRel.Ext;
using System.Windows.Input;

namespace weldeRel.Settings
{
    /// <summary>
    /// Singleton class for dealing with aldeNo2016 client settings.
    /// </summary>
    public class ClientSettings
    {
        /// <summary>
        /// Serves as the database name passed to SQLiteSharedDAO and as the table name given to
        /// CreateDBAndTables. The SQL text below spells the table as client_settings, so changing
        /// this constant alone leaves the queries pointing at the old table.
        /// </summary>
        private const String SettingsDBName = "client_settings";
        /// <summary>
        /// Values are held as text, as in the table's Value column, and each typed property parses
        /// its entry on every read.
        /// </summary>
        private Dictionary<SettingsClient, String> _cache =
            new Dictionary<SettingsClient, String>()
            {
                { SettingsClient.DatabasePath , (DirectoryExt.GetSybeLixDataDir() + @"Common\") }
            };

        #region Singleton pattern

        private ClientSettings()
        {
            // Replaces the dictionary built by the field initializer; the DatabasePath getter
            // gives that default while the stored value is empty.
            _cache = new Dictionary<SettingsClient, String>();
            // Every key from 0 up to, but not including, SettingsClient.Count gets an entry, so the
            // getters below only throw SettingMissingException when a caller has removed a key or
            // replaced AllSettings.
            for (int i = 0; i < (int)SettingsClient.Count; ++i)
            {
                // An empty string is what each typed getter maps to its default. For example,
                // PauseSmallTime reads 500 and DoPauseBig reads false.
                _cache[(SettingsClient)i] = string.Empty;
            }

            // This value stays in the cache only when CreateDBAndTables reports a new database;
            // otherwise populateCacheFromDB replaces it with the stored row. Whenever the
            // ClientVersion row is missing, writeCacheToDB inserts this value.
            _cache[SettingsClient.ClientVersion] = "16.3.215";

            // CreateDBAndTables has already inserted rows for any missing keys from this cache. On
            // an existing database the reload therefore gets stored values for old keys and empty
            // strings for keys without earlier rows. On a new database the reload is skipped
            // because the table was just filled from this cache.
            if (!CreateDBAndTables(false))
                populateCacheFromDB();
        }

        /// <summary>
        /// Runs the constructor, and with it all database setup, the first time the type is used.
        /// An exception thrown there reaches callers wrapped in TypeInitializationException.
        /// </summary>
        private static ClientSettings _instance = new ClientSettings();

        public static ClientSettings Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ClientSettings();
                return _instance;
            }
        }

        #endregion // Singleton pattern

        #region Properties

        /// <summary>
        /// The setter swaps in the caller's dictionary as it is and rewrites every key from it, so
        /// it must contain all keys below SettingsClient.Count or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<SettingsClient, string> AllSettings
        {
            get
            {
                return _cache;
            }
            set
            {
                _cache = value;
                // Rewrites every key from 0 to Count-1 with UPDATE, so the rows must already
                // exist; keys without a row are not inserted.
                updateDBFromCache();
            }
        }

        public String DatabasePath
        {
            get
            {
                if (!_cache.ContainsKey(SettingsClient.DatabasePath))
                {
                    // Only reached when the key was removed from the dictionary. It adds the bare
                    // data directory, without the Common\ suffix that the empty-value default
                    // appends.
                    _cache.Add(SettingsClient.DatabasePath, DirectoryExt.GetSybeLixDataDir());
                }
                // Null from a missing database row and the constructor's empty string both give
                // the data directory plus Common\.
                if (String.IsNullOrEmpty(_cache[SettingsClient.DatabasePath]))
                    return DirectoryExt.GetSybeLixDataDir() + @"Common\";
                return _cache[SettingsClient.DatabasePath];
            }
            set
            {
                _cache[SettingsClient.DatabasePath] = value;
                // Writes the whole cache through updateDBFromCache rather than just this one key.
                updateDBFromCache();
            }
        }
        public String ClientVersion
        {
            get
            {
                // After an existing database is loaded, this holds the stored value, which may
                // differ from the version string the constructor sets.
                if (_cache.ContainsKey(SettingsClient.ClientVersion))
                    return _cache[SettingsClient.ClientVersion];

                throw new SettingMissingException();
            }
            set
            {
                _cache[SettingsClient.ClientVersion] = value;
                // The cache is updated before the database, and setValueInDataBase only prints
                // failures. The property can therefore read back a value the table never received.
                setValueInDataBase(SettingsClient.ClientVersion, value);
            }
        }

        public Boolean Aldeno2016UpdateComplete
        {
            get
            {
                // Empty or null reads as false. Otherwise Boolean.Parse accepts True or False in
                // any case, as the setter writes with value.ToString(), and throws FormatException
                // on any other text.
                if (_cache.ContainsKey(SettingsClient.Aldeno2016UpdateComplete))
                    return !String.IsNullOrEmpty(_cache[SettingsClient.Aldeno2016UpdateComplete]) && Boolean.Parse(_cache[SettingsClient.Aldeno2016UpdateComplete]);

                throw new SettingMissingException();
            }
            set
            {
                _cache[SettingsClient.Aldeno2016UpdateComplete] = value.ToString();
                setValueInDataBase(SettingsClient.Aldeno2016UpdateComplete, value.ToString());
            }
        }

        /// <summary>
        /// Set once the client's 2017 update has run; read like Aldeno2016UpdateComplete.
        /// </summary>
        public Boolean Aldeno2017UpdateComplete
        {
            get
            {
                if (_cache.ContainsKey(SettingsClient.Aldeno2017UpdateComplete))
                    return !String.IsNullOrEmpty(_cache[SettingsClient.Aldeno2017UpdateComplete]) && Boolean.Parse(_cache[SettingsClient.Aldeno2017UpdateComplete]);

                throw new SettingMissingException();
            }
            set
            {
                _cache[SettingsClient.Aldeno2017UpdateComplete] = value.ToString();
                setValueInDataBase(SettingsClient.Aldeno2017UpdateComplete, value.ToString());
            }
        }

        public Boolean DoPauseSmall
        {
            get
            {
                if (_cache.ContainsKey(SettingsClient.DoPauseSmall))
                {
                    // Empty means false until a value has been saved.
                    if (String.IsNullOrEmpty(_cache[SettingsClient.DoPauseSmall]))
                        return false;
                    else
                        return Boolean.Parse(_cache[SettingsClient.DoPauseSmall]);
                }


                throw new SettingMissingException();
            }
            set
            {
                _cache[SettingsClient.DoPauseSmall] = value.ToString();
                setValueInDataBase(SettingsClient.DoPauseSmall, value.ToString());
            }
        }

        public Boolean DoPauseBig
        {
            get
            {
                if (_cache.ContainsKey(SettingsClient.DoPauseBig))
                {
                    if (String.IsNullOrEmpty(_cache[SettingsClient.DoPauseBig]))
                        return false;
                    else
                        return Boolean.Parse(_cache[SettingsClient.DoPauseBig]);
                }


                throw new SettingMissingException();
            }
            set
            {
                _cache[SettingsClient.DoPauseBig] = value.ToString();
                setValueInDataBase(SettingsClient.DoPauseBig, value.ToString());
            }
        }

        public int PauseSmallTime
        {
            get
            {
                if (_cache.ContainsKey(SettingsClient.PauseSmallTime))
                {
                    // An empty value yields 500. Any other text must parse as an int, or int.Parse
                    // throws FormatException.
                    if (String.IsNullOrEmpty(_cache[SettingsClient.PauseSmallTime]))
                        return 500;
                    else
                        return int.Parse(_cache[SettingsClient.PauseSmallTime]);
                }
                throw new SettingMissingException();

            }
            set
            {
                _cache[SettingsClient.PauseSmallTime] = value.ToString();
                setValueInDataBase(SettingsClient.PauseSmallTime, value.ToString());
            }
        }

        public int PauseBigTime
        {
            get
            {
                if (_cache.ContainsKey(SettingsClient.PauseBigTime))
                {
                    // Empty yields 7, unlike the 500 used by PauseSmallTime.
                    if (String.IsNullOrEmpty(_cache[SettingsClient.PauseBigTime]))
                        return 7;
                    else
                        return int.Parse(_cache[SettingsClient.PauseBigTime]);
                }
                
                throw new SettingMissingException();
            }
            set
            {
                _cache[SettingsClient.PauseBigTime] = value.ToString();
                setValueInDataBase(SettingsClient.PauseBigTime, value.ToString());
            }
        }

        public int PrinterResolution
        {
            get
            {
                if (_cache.ContainsKey(SettingsClient.PrinterResolution))
                {
                    // Empty yields 7, and any other text goes through int.Parse as above.
                    if (String.IsNullOrEmpty(_cache[SettingsClient.PrinterResolution]))
                        return 7;
                    else
                        return int.Parse(_cache[SettingsClient.PrinterResolution]);
                }

                throw new SettingMissingException();
            }
            set
            {
                _cache[SettingsClient.PrinterResolution] = value.ToString();
                setValueInDataBase(SettingsClient.PrinterResolution, value.ToString());
            }
        }

        #endregion // Properties

        #region Methods

        #region Database Methods

        /// <summary>
        /// Reuses one command and one parameter for every key, changing only the parameter value,
        /// and overwrites each cache entry with the scalar result. A key with no row yields null,
        /// which the getters treat like an empty string.
        /// </summary>
        private void populateCacheFromDB()
        {
            using (SQLiteConnection dbConn = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString(SettingsDBName, true, (DirectoryExt.GetSybeLixDataDir()))))
            {
                
                dbConn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                {
                    cmd.CommandText = @"SELECT Value FROM client_settings
                                            WHERE Key = @key";
                    SQLiteParameter keyParam = new SQLiteParameter("@key");
                    cmd.Parameters.Add(keyParam);

                    for (int i = 0; i < (int)SettingsClient.Count; ++i)
                    {
                        keyParam.Value = i;
                        try
                        {
                            // The Key column holds the enum's integer value, so the row for
                            // SettingsClient i has key i.
                            _cache[(SettingsClient)i] = (String)cmd.ExecuteScalar();
                        }
                        catch (Exception)
                        {
                            // Passes any failure on unchanged, so a read error escapes the
                            // constructor.
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes only an existing row. When no row has the key, zero rows change and nothing is
        /// inserted.
        /// </summary>
        private void setValueInDataBase(SettingsClient key, String value)
        {
            using (SQLiteConnection dbConn = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString(SettingsDBName, true, (DirectoryExt.GetSybeLixDataDir()))))
            {
                dbConn.Open();
                using (SQLiteTransaction trans = dbConn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(dbConn))
                    {
                        cmd.CommandText = @"UPDATE client_settings
                                                SET
                                                    Value = @value
                                                WHERE
                                                    Key = @key";
                        cmd.Parameters.Add(new SQLiteParameter("@key", (int)key));
                        cmd.Parameters.Add(new SQLiteParameter("@value", value));

                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            // Execution errors are printed rather than raised, and the transaction
                            // below still commits.
                            System.Console.WriteLine(e.ToString());
                        }

                    } // cmd
                    trans.Commit();
                } //trans
            } // using dbConn
        }

        /// <summary>
        /// Returns whatever SQLiteSharedDAO.CreateDBAndTables returned; when it is true, the
        /// constructor skips reloading from the table.
        /// </summary>
        private Boolean CreateDBAndTables(Boolean overwrite)
        {
            Boolean created = SQLiteSharedDAO.CreateDBAndTables(overwrite, true, (DirectoryExt.GetSybeLixDataDir()), SettingsDBName, new string[] { SettingsDBName, "Key INTEGER PRIMARY KEY UNIQUE, Value TEXT" });

            SQLiteSharedDAO.CreateSystemStateTable(ClientSettings.SettingsDBName, (DirectoryExt.GetSybeLixDataDir()), true);
            // Stamps the database with the same version string the constructor places under
            // ClientVersion.
            if (SQLiteSharedDAO.GetDatabaseVersion((DirectoryExt.GetSybeLixDataDir()), ClientSettings.SettingsDBName, true) != "16.3.215")
                SQLiteSharedDAO.SetDatabaseVersion((DirectoryExt.GetSybeLixDataDir()), SettingsDBName, "16.3.215", true);

            // The setter stores True in the cache as well as issuing its UPDATE. If no row exists
            // yet for this key, writeCacheToDB on the next line inserts that True.
            if (created == true)
                Aldeno2016UpdateComplete = true;
            // Runs for new and existing databases alike and inserts only keys that have no row,
            // leaving stored values untouched.
            writeCacheToDB();

            return created;
        }
        /// <summary>
        /// Inserts one row per key from 0 to Count-1 with the current cache value, skipping keys
        /// that already have a row. Both parameters are created once and reused for each execution.
        /// </summary>
        private void writeCacheToDB()
        {
            SQLiteParameter keyParam = new SQLiteParameter("@key");
            SQLiteParameter valParam = new SQLiteParameter("@value");

            using (SQLiteConnection dbConn = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString(SettingsDBName, true, (DirectoryExt.GetSybeLixDataDir()))))
            {
                dbConn.Open();
                using (SQLiteTransaction trans = dbConn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = trans.Connection.CreateCommand())
                    {
                        cmd.CommandText = @"INSERT INTO client_settings
                                                SELECT @key, @value
                                                WHERE NOT EXISTS
                                                (
                                                 SELECT 1 FROM
                                                        client_settings
                                                 WHERE
                                                        Key = @key
                                                )";
                        cmd.Parameters.Add(keyParam);
                        cmd.Parameters.Add(valParam);

                        for (int i = 0; i < (int)SettingsClient.Count; ++i)
                        {
                            keyParam.Value = i;
                            valParam.Value = _cache[(SettingsClient)i];

                            // An SQLiteException for one key is ignored, and the loop moves on to
                            // the next key.
                            try
                            {
                                cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException)
                            {
                            }
                        }

                        // If creating the index fails, ErrorAddingTableException is thrown before
                        // Commit, so disposing the uncommitted transaction rolls back the inserts
                        // above.
                        cmd.CommandText = @"CREATE INDEX IF NOT EXISTS ""idx"" ON client_settings (Key ASC)";

                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (SQLiteException)
                        {
                            throw new ErrorAddingTableException();
                        }
                    } // using cmd
                    trans.Commit();
                }// using trans
            } // using dbconn
        }

        /// <summary>
        /// Same flow as writeCacheToDB but with UPDATE: it writes every cache value over its
        /// existing row and leaves keys without a row absent from the table.
        /// </summary>
        private void updateDBFromCache()
        {
            SQLiteParameter keyParam = new SQLiteParameter("@key");
            SQLiteParameter valParam = new SQLiteParameter("@value");

            using (SQLiteConnection dbConn = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString(SettingsDBName, true, (DirectoryExt.GetSybeLixDataDir()))))
            {
                dbConn.Open();
                using (SQLiteTransaction trans = dbConn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = trans.Connection.CreateCommand())
                    {
                        cmd.CommandText = @"UPDATE client_settings
                                                SET Value = @value
                                                WHERE Key = @key";
                        cmd.Parameters.Add(keyParam);
                        cmd.Parameters.Add(valParam);

                        for (int i = 0; i < (int)SettingsClient.Count; ++i)
                        {
                            keyParam.Value = i;
                            valParam.Value = _cache[(SettingsClient)i];

                            try
                            {
                                cmd.ExecuteNonQuery();
                            }
                            catch (SQLiteException)
                            {
                                
                            }
                        }

                        cmd.CommandText = @"CREATE INDEX IF NOT EXISTS ""idx"" ON client_settings (Key ASC)";

                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (SQLiteException)
                        {
                            // As in writeCacheToDB, this exception skips Commit, so none of the
                            // updates above are kept.
                            throw new ErrorAddingTableException();
                        }
                    } // using cmd
                    trans.Commit();
                }// using trans
            } // using dbconn
        }



        #endregion // Database Methods

        #endregion // Methods

    }
}
