using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using weldeRel.Data;
using weldeRel.Ext;
using System.Data.Common;

namespace weldeRel.Util
{
    /// <summary>
    /// Static helper shared by every caller that opens the product's SQLite files; each public
    /// method opens and disposes its own connection, so no connection state is kept between calls.
    /// </summary>
    public static class SQLiteSharedDAO
    {
        /// <summary>
        /// Seconds; applied as the connection's DefaultTimeout, so every command on a connection
        /// built here waits at most this long.
        /// </summary>
        public const int CommandTimeout = 60;
        public const int PageSize = 2000;

        #region Private Constants
        /// <summary>
        /// Key values stored in the Key column of the SystemState table; the readers and writers
        /// below must use the same strings.
        /// </summary>
        private const string stateVersion = "Version";
        private const string stateRegKey = "RegKey";
        #endregion Private Constants

        public static string GetDataDirectoryServer()
        {
            return DirectoryExt.GetSybeLixDataDir();
        }


        #region SQLite Data Access

        #region Utility
        /// <summary>
        /// Path rules: an empty databasePath picks the server data directory or the per-user
        /// application data folder from IsServer; a given path is used as is and IsServer is
        /// ignored. The file name is always databaseName plus ".edb".
        /// </summary>
        private static string CreateSQLiteConnectionString(string databasePath, string databaseName, bool IsServer, bool hasPassword)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            if (string.IsNullOrEmpty(databasePath))
            {
                if (IsServer)
                {
                    string directory = GetDataDirectoryServer();
                    directory = Path.Combine(directory, databaseName + ".edb");
                    builder.DataSource = directory;
                }
                else
                {
                    // The trailing separator matters because line 51 appends the file name by
                    // plain concatenation instead of Path.Combine.
                    string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"sybeLix\5\");
                    // Creates the per-user folder up front so that opening the connection can
                    // create the file inside it.
                    Directory.CreateDirectory(directory);
                    directory = directory + databaseName + ".edb";
                    builder.DataSource = directory;
                }
            }
            else
            {
                builder.DataSource = Path.Combine(databasePath, databaseName + ".edb");
            }
            builder.DefaultTimeout = CommandTimeout;
            // Dates are stored as ticks, so every reader and writer of these files must agree on
            // this format or DateTime values will not round-trip.
            builder.DateTimeFormat = SQLiteDateFormats.Ticks;

            // Passing false is only meant for the first open of a file that has no password yet,
            // as EnsureDBHasPassword does.
            if (hasPassword)
            {
                builder.Password = GetPassword();
            }

            // This setting only takes effect when a database file is created; existing files keep
            // their own encoding.
            builder.UseUTF16Encoding = true;
            
            return builder.ConnectionString;
        }

        /// <summary>
        /// Converts a plain file to the password-protected form on first use, then always returns a
        /// connection string that carries the password.
        /// </summary>
        public static string CreateSQLiteConnectionString(string databaseName, bool IsServer, string dbPath)
        {
            EnsureDBHasPassword(dbPath, databaseName, IsServer);
            return CreateSQLiteConnectionString(dbPath, databaseName, IsServer, true);
        }

        /// <summary>
        /// Generates a connection string to the specified server database file.
        /// </summary>
        /// <param name="databasePath">The directory of the database.</param>
        /// <param name="dbName">The name of the database without an extension.</param>
        /// <returns>A SQLite database connection string.</returns>
        public static string CreateSQLiteConnectionString(string databasePath, string dbName)
        {
            // Ensure the database exists, otherwise altering the password will fail.
            EnsureDBHasPassword(databasePath, dbName, false);

            // This overload passes IsServer = false, so when databasePath is empty the per-user
            // folder is used, not the server directory.
            return CreateSQLiteConnectionString(databasePath, dbName, false, true);
        }

        /// <summary>
        /// Quotes a table or column name so it can be safely placed in a SQL statement.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            // Doubles any embedded double quote and wraps the name in double quotes, e.g. my"tbl
            // becomes "my""tbl". A null name becomes "".
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
        #endregion Utility

        #region Tables
        /// <summary>
        /// Add a table to the database if it does not already exist.
        /// </summary>
        /// <param name="Overwrite">Overwrite the database if it already exists?</param>
        /// <param name="IsServer">Is this for the server database?</param>
        /// <param name="databasePath">Defaults to current environment if this is null</param>
        /// <param name="databaseName">The name of the database</param>
        /// <param name="tables">Pairs of table names (at even indices) and their column arguments (at odd indices)</param>
        public static bool CreateDBAndTables(bool Overwrite, bool IsServer, string databasePath, string databaseName, params string[] tables)
        {
            #region old
            //  Overwrite parameter is still in the signature, but we don't 
            //  overwrite anymore.  It will take a massive effort to change 
            //  all of the calls to CreateDBAndTables to make sure you don't 
            //  want to overwrite, so instead we will just ignore it.  
            return CreateDBAndTables(databasePath, Overwrite, IsServer, databaseName, tables);
            #endregion old
        }

        /// <summary>
        /// Add a table to the database if it does not already exist.
        /// </summary>
        /// <param name="databasePath">Defaults to current environment if this is null</param>
        /// <param name="Overwrite">Overwrite the database if it already exists?</param>
        /// <param name="IsServer">Is this for the server database?</param>
        /// <param name="databaseName">The name of the database</param>
        /// <param name="tables">Pairs of table names (at even indices) and their column arguments (at odd indices)</param>
        public static bool CreateDBAndTables(string databasePath, bool Overwrite, bool IsServer, string databaseName, params string[] tables)
        {
            // True only if at least one table was actually created by this call; tables that
            // already exist leave it false.
            bool isCreated = false;

            try
            {
                string connectionString;
                // Both branches reach the same password-ensuring path; only the non-empty branch
                // creates the directory first.
                if (string.IsNullOrEmpty(databasePath))
                {
                    //default to the environment if databasePath is null
                    connectionString = CreateSQLiteConnectionString(databaseName, IsServer, databasePath);
                }
                else
                {
                    //force a directory if there isn't one
                    if (!Directory.Exists(databasePath))
                    {
                        Directory.CreateDirectory(databasePath);
                    }
                    connectionString = CreateSQLiteConnectionString(databasePath, databaseName);
                }
                using (var dbCon = new SQLiteConnection(connectionString))
                {
                    dbCon.Open();
                    using (var trans = dbCon.BeginTransaction())
                    {
                        //CHECK TO SEE IF THE TABLE EXISTS FIRST
                        for (int i = 0; i < tables.Length; i += 2)
                        {
                            // The schema is re-read on each pass so a table created earlier in the
                            // loop is seen. The name is put inside a DataTable filter expression,
                            // so single quotes are doubled first.
                            if (dbCon.GetSchema("Tables").Select(String.Format("Table_Name = '{0}'", tables[i].Replace("'", "''"))).Length < 1)
                            {
                                using (var dbCreateCmd = new SQLiteCommand(dbCon))
                                {
                                    // The column definition at tables[i + 1] is inserted as raw
                                    // SQL text; only the table name is quoted. An odd-length array
                                    // fails at this index and ends up in the catch below.
                                    dbCreateCmd.CommandText = string.Format("CREATE TABLE {0} ({1})", QuoteIdentifier(tables[i]), tables[i + 1]);
                                    dbCreateCmd.ExecuteNonQuery();
                                }
                                isCreated = true;
                            }
                        }

                        // All tables are created in one transaction: if one CREATE fails, the
                        // exception skips this commit and no table from this call is kept.
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {

                // Errors are logged, not thrown; a caller only sees false, the same result as when
                // all tables already existed.
                DebugLogger.WriteExceptionWithComments(ex, "CreateDBTables:" + databasePath);
            }
            return isCreated;
        }

        /// <summary>
        /// Gets the database tables for a given database. If the limit is not specified, gets all rows, otherwise
        /// gets rows in chunks.
        /// </summary>
        public static List<AldenoDbTable> GetDbTables(string databasePath, string dbName, bool isServer, int limit = 100000, int offset = 0)
        {
            // Returns every user table except sqlite_sequence and SystemState, so system state is
            // never copied between files.
            List<AldenoDbTable> result = new List<AldenoDbTable>();

            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, isServer, databasePath)))
            {
                dbCon.Open();
                using (SQLiteCommand dbCmd = new SQLiteCommand(dbCon))
                {
                    // get table names
                    dbCmd.CommandText = "SELECT * FROM sqlite_master WHERE type='table' AND name != 'sqlite_sequence' AND name != 'SystemState';";
                    using (SQLiteDataReader sqlReader = dbCmd.ExecuteReader())
                    {
                        while (sqlReader.Read())
                        {
                            // Column 1 of sqlite_master is the name column.
                            result.Add(new AldenoDbTable() { TableName = sqlReader.GetString(1) });
                        }
                    }

                    // get the column names associated with each table
                    foreach (AldenoDbTable table in result)
                    {
                        dbCmd.CommandText = string.Format("PRAGMA table_info ({0});", QuoteIdentifier(table.TableName));
                        using (SQLiteDataReader sqlReader = dbCmd.ExecuteReader())
                        {
                            while (sqlReader.Read())
                            {
                                // Column 1 of table_info is the column name. The list follows the
                                // table's declared column order, which matches SELECT * below.
                                table.ColumnNames.Add(sqlReader.GetString(1));
                            }
                        }
                    }

                    // get the row data associated with each table
                    foreach (AldenoDbTable table in result)
                    {
                        // The same limit and offset are applied to every table, so one call
                        // returns the same page window for each table.
                        dbCmd.CommandText = string.Format("SELECT * FROM {0} LIMIT {1} OFFSET {2};", QuoteIdentifier(table.TableName), limit, offset);
                        int numCols = table.ColumnNames.Count;

                        using (SQLiteDataReader sqlReader = dbCmd.ExecuteReader())
                        {
                            // each while loop iteration is a row
                            while (sqlReader.Read())
                            {
                                List<object> list = new List<object>();
                                for (int i = 0; i < numCols; i++)
                                {
                                    if (sqlReader.IsDBNull(i))
                                    {
                                        // NULLs become placeholder values chosen by declared type:
                                        // "" for TEXT, DateTime.MinValue for DATE, and -1 for
                                        // INTEGER and any other type. The original NULL is lost
                                        // when the rows are written back.
                                        switch (sqlReader.GetDataTypeName(i))
                                        {
                                            case "TEXT":
                                                list.Add(string.Empty);
                                                break;
                                            case "DATE":
                                                list.Add(DateTime.MinValue);
                                                break;
                                            case "INTEGER":
                                            default:
                                                list.Add(-1);
                                                break;
                                        }
                                        continue; 
                                    }

                                    // Non-null values of any type other than these four are added
                                    // as read, so every row keeps one value per column.
                                    Type t = sqlReader.GetFieldType(i);

                                    if (t == typeof(Int32))
                                    {
                                        list.Add(sqlReader.GetInt32(i));
                                    }
                                    else if (t == typeof(Int64))
                                    {
                                        list.Add(sqlReader.GetInt64(i));
                                    }
                                    else if (t == typeof(string))
                                    {
                                        list.Add(sqlReader.GetString(i));
                                    }
                                    else if (t == typeof(DateTime))
                                    {
                                        list.Add(sqlReader.GetDateTime(i));
                                    }
                                    else
                                    {
                                        list.Add(sqlReader.GetValue(i));
                                    }
                                }
                                table.TableValues.Add(list);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Clears all data from all tables in targeted database, and inserts all newly provided data
        /// </summary>
        /// <remarks>
        /// The table data is gathered in chunks, as some tables could potentially have >10,000 rows, resulting
        /// in a OutOfMemory exception. This function accounts for this by taking chunks of data from each table,
        /// one bit at a time, setting the chunk into the targeted database, and proceeding to the next chunk.
        /// This process is repeated until all table data has been inserted.
        /// </remarks>
        /// <param name="getTableDataFunc">This function is passed a limit and an offset</param>
        public static void SetDbTables(string databasePath, string dbName, Func<int, int, List<AldenoDbTable>> getTableDataFunc)
        {
            // A 1-row read is only used to learn the table names for the clearing step; its row
            // data is ignored.
            List<AldenoDbTable> tables = getTableDataFunc.Invoke(1, 1);

            // All target tables are emptied before any chunk is written, so rows left over from
            // before cannot survive the copy.
            clearEachTableOfData(databasePath, dbName, tables);

            bool isReading = true;
            int offset = 0;
            while (isReading)
            {
                // Each chunk holds up to 100000 rows per table. For example, a table with 250000
                // rows is read at offsets 0, 100000 and 200000, and the fourth call returns no
                // rows and ends the loop.
                List<AldenoDbTable> dataTable = getTableDataFunc.Invoke(100000, offset);

                bool anyDataRead = false;
                foreach (AldenoDbTable table in dataTable)
                {
                    //if none of the tables have rows, then we are done with the chunks
                    if (table.TableValues.Count == 0)
                    {
                        // The loop stops only when every table returned zero rows; a single
                        // non-empty table keeps reading going for all of them.
                        anyDataRead = false;
                    }
                    else
                    {
                        anyDataRead = true;
                        break;
                    }
                }
                if(!anyDataRead)
                {
                    isReading = false;
                    break;
                }
                
                foreach (AldenoDbTable table in dataTable)
                {
                    // only write to the newly created aldeNo database if there is data to write
                    if (table.TableValues.Count > 0)
                    {
                        // SetDbTable appends the chunk to what that table already holds.
                        SetDbTable(dbName, databasePath, table);
                    }
                }

                offset += 100000; // set the offset to on the next chunk of data
            }
        }

        /// <summary>
        /// Each table is cleared in its own transaction. A failure is logged and the remaining
        /// tables are still cleared.
        /// </summary>
        private static void clearEachTableOfData(string databasePath, string dbName, List<AldenoDbTable> tables)
        {
            // first, clear the table of each preexisting rows of data
            foreach (AldenoDbTable table in tables)
            {
                try
                {
                    // Always opens with IsServer = true.
                    using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, true, databasePath)))
                    {
                        dbCon.Open();
                        using (SQLiteTransaction trans = dbCon.BeginTransaction())
                        {
                            using (SQLiteCommand dbDelCmd = new SQLiteCommand(string.Empty, dbCon, trans))
                            {
                                dbDelCmd.CommandText = string.Format("DELETE FROM {0}", QuoteIdentifier(table.TableName));

                                dbDelCmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                        }
                        dbCon.Close();
                    }
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to set table: {0}", table.TableName));
                }
            }
        }

        /// <summary>
        /// Write Database content from the table collection passed in. The TableName is used
        /// as the table in the database.
        /// The current database content will be deleted for any tableNames found in the incoming tables.
        /// Tables including table name and field definitions must already exist.
        /// </summary>
        /// <param name="databasePath"></param>
        /// <param name="dbName"></param>
        /// <param name="isServer"></param>
        /// <param name="tables"></param>
        public static void SetDbTables(string databasePath, string dbName, bool isServer, List<AldenoDbTable> tables)
        {
            //create tables in database if they don't exist
            CreateDBAndTables(true, true, databasePath, dbName, tables.ConvertAll<String>(p => { return p.TableName; }).ToArray());

            // Each table is written in its own transaction on one shared connection. An exception
            // stops the remaining tables; tables already committed stay written.
            try
            {

                using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, true, databasePath)))
                {
                    dbCon.Open();

                    foreach (AldenoDbTable table in tables)
                    {
                        using (SQLiteTransaction trans = dbCon.BeginTransaction())
                        {
                            using (SQLiteCommand dbDelCmd = new SQLiteCommand(string.Empty, dbCon, trans))
                            {
                                dbDelCmd.CommandText = string.Format("DELETE FROM {0}", QuoteIdentifier(table.TableName));
                                dbDelCmd.ExecuteNonQuery();

                                if (table.TableValues.Count > 0)
                                {
                                    List<SQLiteParameter> columnParams = new List<SQLiteParameter>();
                                    foreach (string columnName in table.ColumnNames)
                                    {
                                        // The parameter name is "@" + table name + column name,
                                        // joined with no separator.
                                        SQLiteParameter param = new SQLiteParameter(string.Format("@{0}{1}", table.TableName, columnName), null);
                                        columnParams.Add(param);
                                        dbDelCmd.Parameters.Add(param);
                                    }
                                    // The command object is reused: the DELETE has already run,
                                    // and from here on it executes the INSERT once per row.
                                    dbDelCmd.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", QuoteIdentifier(table.TableName), string.Join(", ", table.ColumnNames.Select(c => QuoteIdentifier(c))), string.Join(", ", columnParams.ConvertAll<string>(p => { return p.ParameterName; })));

                                    foreach (var v in table.TableValues)
                                    {
                                        for (int i = 0; i < v.Count; ++i)
                                        {
                                            // Values are bound by position, so row order must
                                            // match ColumnNames. A row longer than the column list
                                            // throws; with a shorter row, the trailing parameters
                                            // keep their previous value.
                                            columnParams[i].Value = v[i];
                                        }
                                        dbDelCmd.ExecuteNonQuery();
                                    }
                                }
                            }

                            trans.Commit();
                        }
                    }
                    dbCon.Close();
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to set DB: {0}", dbName));
            }
        }

        /// <summary>
        /// Write Database content from the DataTable passed in. The DataTable TableName is used
        /// as the table in the database.
        /// Rows are appended; the current database content is not deleted here.
        /// Table already exists.
        /// </summary>
        private static void SetDbTable(string dbName, string dbPath, AldenoDbTable table)
        {
            // Always opens with IsServer = true, whatever the database was created with.
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, true, dbPath)))
            {
                dbCon.Open();
                using (SQLiteTransaction trans = dbCon.BeginTransaction())
                {
                    using (SQLiteCommand dbDelCmd = new SQLiteCommand(string.Empty, dbCon, trans))
                    {
                        if (table.TableValues.Count > 0)
                        {
                            List<SQLiteParameter> columnParams = new List<SQLiteParameter>();
                            foreach (string columnName in table.ColumnNames)
                            {
                                SQLiteParameter param = new SQLiteParameter(string.Format("@{0}{1}", table.TableName, columnName), null);
                                columnParams.Add(param);
                                dbDelCmd.Parameters.Add(param);
                            }
                            dbDelCmd.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", QuoteIdentifier(table.TableName), string.Join(", ", table.ColumnNames.Select(c => QuoteIdentifier(c))), string.Join(", ", columnParams.ConvertAll<string>(p => { return p.ParameterName; })));

                            foreach (var v in table.TableValues)
                            {
                                for (int i = 0; i < v.Count; ++i)
                                {
                                    columnParams[i].Value = v[i];
                                }
                                dbDelCmd.ExecuteNonQuery();
                            }
                        }
                    }
                    trans.Commit();
                }
            }
        }


        /// <summary>
        /// Reads the AUTOINCREMENT counter from sqlite_sequence. It returns 1 when the table has no
        /// entry there, e.g. a stored 41 gives 42. The value is not reserved, so two callers can
        /// get the same ID.
        /// </summary>
        public static long GetNextUniqueID(string tableName, string dbName, string dbPath, bool IsServer)
        {
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, IsServer, dbPath)))
            {
                dbCon.Open();
                using (SQLiteCommand dbCreateCmd = new SQLiteCommand(dbCon))
                {
                    dbCreateCmd.CommandText = "SELECT * FROM sqlite_sequence";
                    using (SQLiteDataReader sqlReader = dbCreateCmd.ExecuteReader())
                    {
                        long nextId = 1;
                        while (sqlReader.Read())
                        {
                            // The comparison is exact and case-sensitive against the stored table
                            // name.
                            if (sqlReader.GetString(0) == tableName)
                            {
                                nextId = sqlReader.GetInt64(1) + 1;
                            }
                        }
                        return nextId;
                    }
                }
            } // using (SQLiteConnection dbCon)
        }
        #endregion Tables

        #region DB Password
        /// <summary>
        /// Builds the SQLite blob literal form X'..' from the key bytes, as two uppercase hex
        /// digits per byte.
        /// </summary>
        public static string GetPassword()
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in _gdbp)
            {
                hex.Append(b.ToString("X2"));
            }
            return string.Format("X'{0}'", hex.ToString());
        }
        #endregion DB Password

        #region Sytem State
        /// <summary>
        /// Only adds missing keys; it never overwrites an existing version or registration key.
        /// Both checks and inserts run in one transaction.
        /// </summary>
        public static void CreateSystemStateTable(string dbName, string dbPath, string registrationKey, bool IsServer)
        {
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, IsServer, dbPath)))
            {
                dbCon.Open();
                using (SQLiteTransaction trans = dbCon.BeginTransaction())
                {
                    using (SQLiteCommand dbCreateCmd = new SQLiteCommand(dbCon))
                    {
                        dbCreateCmd.CommandText = "CREATE TABLE IF NOT EXISTS SystemState (Key TEXT, Value TEXT)";
                        dbCreateCmd.ExecuteNonQuery();

                        SQLiteParameter pValue = new SQLiteParameter("@Value");
                        SQLiteParameter pKey = new SQLiteParameter("@Key");
                        dbCreateCmd.Parameters.Add(pValue);
                        dbCreateCmd.Parameters.Add(pKey);

                        //Add version key if it doesn't exist
                        dbCreateCmd.CommandText = @"SELECT Value FROM SystemState
                                                WHERE Key = @Key";
                        pKey.Value = stateVersion;
                        // ExecuteScalar returns null when no row exists. A row whose stored Value
                        // is NULL returns DBNull instead, so that row counts as present.
                        if (dbCreateCmd.ExecuteScalar() == null)
                        {
                            dbCreateCmd.CommandText = "INSERT INTO SystemState (Key, Value) VALUES(@Key, @Value)";
                            pKey.Value = stateVersion;
                            pValue.Value = String.Empty;
                            dbCreateCmd.ExecuteNonQuery();
                        }

                        //Add reg-key key if it doesn't exist
                        dbCreateCmd.CommandText = @"SELECT Value FROM SystemState
                                                WHERE Key = @Key";
                        pKey.Value = stateRegKey;
                        if (dbCreateCmd.ExecuteScalar() == null)
                        {
                            dbCreateCmd.CommandText = "INSERT INTO SystemState (Key, Value) VALUES(@Key, @Value)";
                            pKey.Value = stateRegKey;
                            pValue.Value = registrationKey;
                            dbCreateCmd.ExecuteNonQuery();
                        }
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Same as the overload above, but it resolves the file through the path-and-name overload,
        /// which never uses the server directory.
        /// </summary>
        public static void CreateSystemStateTable(string dbPathName, string dbName, string registrationKey)
        {
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbPathName, dbName)))
            {
                dbCon.Open();
                using (var trans = dbCon.BeginTransaction())
                {
                    using (SQLiteCommand dbCreateCmd = new SQLiteCommand(dbCon))
                    {
                        dbCreateCmd.CommandText = "CREATE TABLE IF NOT EXISTS SystemState (Key TEXT, Value TEXT)";
                        dbCreateCmd.ExecuteNonQuery();

                        SQLiteParameter pValue = new SQLiteParameter("@Value");
                        SQLiteParameter pKey = new SQLiteParameter("@Key");
                        dbCreateCmd.Parameters.Add(pValue);
                        dbCreateCmd.Parameters.Add(pKey);

                        //Add version key if it doesn't exist
                        dbCreateCmd.CommandText = @"SELECT Value FROM SystemState
                                                WHERE Key = @Key";
                        pKey.Value = stateVersion;
                        if (dbCreateCmd.ExecuteScalar() == null)
                        {
                            dbCreateCmd.CommandText = "INSERT INTO SystemState (Key, Value) VALUES(@Key, @Value)";
                            pKey.Value = stateVersion;
                            pValue.Value = String.Empty;
                            dbCreateCmd.ExecuteNonQuery();
                        }

                        //Add reg-key key if it doesn't exist
                        dbCreateCmd.CommandText = @"SELECT Value FROM SystemState
                                                WHERE Key = @Key";
                        pKey.Value = stateRegKey;
                        if (dbCreateCmd.ExecuteScalar() == null)
                        {
                            dbCreateCmd.CommandText = "INSERT INTO SystemState (Key, Value) VALUES(@Key, @Value)";
                            pKey.Value = stateRegKey;
                            pValue.Value = registrationKey;
                            dbCreateCmd.ExecuteNonQuery();
                        }
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Creates the registration key row with an empty value if it is missing.
        /// </summary>
        public static void CreateSystemStateTable(string dbName, string dbPath, bool IsServer)
        {
            CreateSystemStateTable(dbName, dbPath, String.Empty, IsServer);
        }

        public static string GetDatabaseVersion(string dbPath, string dbName, bool IsServer)
        {
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, IsServer, dbPath)))
            {
                dbCon.Open();
                using (SQLiteCommand dbReadCmd = new SQLiteCommand(dbCon))
                {
                    dbReadCmd.CommandText = @"SELECT Value FROM SystemState
                                            WHERE Key = @Key";

                    dbReadCmd.Parameters.Add(new SQLiteParameter("@Key", stateVersion));
                    object version = dbReadCmd.ExecuteScalar();

                    // Returns an empty string when the key row is missing; a non-string value also
                    // comes back as null through "as".
                    return version != null ? version as string : String.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the version from the system state, if it is not found, indicates the server database is corrupt and
        /// throws an exceptin to get a new one from the server
        /// </summary>
        public static string GetDatabaseVersion(string dbPath, string dbName)
        {
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbPath, dbName)))
            {
                dbCon.Open();
                using (SQLiteCommand dbReadCmd = new SQLiteCommand(dbCon))
                {
                    dbReadCmd.CommandText = @"SELECT Value FROM SystemState
                                            WHERE Key = @Key";

                    dbReadCmd.Parameters.Add(new SQLiteParameter("@Key", stateVersion));
                    object version = dbReadCmd.ExecuteScalar();

                    return version != null ? version as string : String.Empty;
                }
            }
        }

        public static string GetDatabaseRegistrationKey(string dbPath, string dbName, bool IsServer)
        {
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, IsServer, dbPath)))
            {
                dbCon.Open();
                using (SQLiteCommand dbReadCmd = new SQLiteCommand(dbCon))
                {
                    dbReadCmd.CommandText = @"SELECT Value FROM SystemState
                                            WHERE Key = @Key";

                    dbReadCmd.Parameters.Add(new SQLiteParameter("@Key", stateRegKey));
                    object version = dbReadCmd.ExecuteScalar();

                    return version != null ? version as string : String.Empty;
                }
            }
        }

        /// <summary>
        /// Replaces the row by delete-then-insert in one transaction, so a failure in between
        /// leaves the old value in place.
        /// </summary>
        public static void SetDatabaseVersion(string dbPath, string dbName, string version, bool IsServer)
        {
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, IsServer, dbPath)))
            {
                dbCon.Open();
                using (SQLiteTransaction trans = dbCon.BeginTransaction())
                {
                    using (SQLiteCommand dbUpdateCmd = new SQLiteCommand(dbCon))
                    {
                        dbUpdateCmd.CommandText = @"DELETE FROM SystemState
                                            WHERE Key = @Key";
                        dbUpdateCmd.Parameters.Add(new SQLiteParameter("@Key", stateVersion));
                        dbUpdateCmd.ExecuteNonQuery();

                        dbUpdateCmd.CommandText = "INSERT INTO SystemState (Key, Value) VALUES(@Key, @Value)";

                        // A second "@Key" parameter is added next to the first one rather than
                        // reusing it; both carry the same value.
                        dbUpdateCmd.Parameters.Add(new SQLiteParameter("@Key", stateVersion));
                        dbUpdateCmd.Parameters.Add(new SQLiteParameter("@Value", version));
                        dbUpdateCmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
            }
        }

        public static void SetDatabaseVersion(string dbPath, string dbName, string version)
        {
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbPath, dbName)))
            {
                dbCon.Open();
                using (SQLiteTransaction trans = dbCon.BeginTransaction())
                {
                    using (SQLiteCommand dbUpdateCmd = new SQLiteCommand(dbCon))
                    {
                        dbUpdateCmd.CommandText = @"DELETE FROM SystemState
                                            WHERE Key = @Key";
                        dbUpdateCmd.Parameters.Add(new SQLiteParameter("@Key", stateVersion));
                        dbUpdateCmd.ExecuteNonQuery();

                        dbUpdateCmd.CommandText = "INSERT INTO SystemState (Key, Value) VALUES(@Key, @Value)";

                        dbUpdateCmd.Parameters.Add(new SQLiteParameter("@Key", stateVersion));
                        dbUpdateCmd.Parameters.Add(new SQLiteParameter("@Value", version));
                        dbUpdateCmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
            }
        }

        public static void SetDatabaseRegKey(string dbPath, string dbName, string regKey, bool IsServer)
        {
            using (SQLiteConnection dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbName, IsServer, dbPath)))
            {
                dbCon.Open();
                using (SQLiteTransaction trans = dbCon.BeginTransaction())
                {
                    using (SQLiteCommand dbUpdateCmd = new SQLiteCommand(dbCon))
                    {
                        dbUpdateCmd.CommandText = @"DELETE FROM SystemState
                                            WHERE Key = @Key";
                        dbUpdateCmd.Parameters.Add(new SQLiteParameter("@Key", stateRegKey));
                        dbUpdateCmd.ExecuteNonQuery();

                        dbUpdateCmd.CommandText = "INSERT INTO SystemState (Key, Value) VALUES(@Key, @Value)";

                        dbUpdateCmd.Parameters.Add(new SQLiteParameter("@Key", stateRegKey));
                        dbUpdateCmd.Parameters.Add(new SQLiteParameter("@Value", regKey));
                        dbUpdateCmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
            }
        }
        #endregion Sytem State

        #region DbPassword

        /// <summary>
        /// Ensures a database has a password, this can be used when upgrading existing databases lacking
        /// a password
        /// </summary>
        public static void EnsureDBHasPassword(string dbPath, string dbName, bool IsServer)
        {
            //exception condition means the password is already set
            //no exceptino means the password hasn't been set yet
            try
            {
                using (var dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbPath, dbName, IsServer, true)))
                {
                    dbCon.Open();
                    // The engine finds a missing password at the first read of the file, not at the open.
                    using (var dbCmd = new SQLiteCommand("SELECT COUNT(*) FROM sqlite_master", dbCon))
                    {
                        dbCmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception)
            {
                using (var dbCon = new SQLiteConnection(CreateSQLiteConnectionString(dbPath, dbName, IsServer, false)))
                {
                    dbCon.Open();
                    // ChangePassword re-keys the existing file, so every later open must supply
                    // GetPassword().
                    dbCon.ChangePassword(GetPassword());
                }
            }
        }

        #endregion DbPassword

        /// <summary>
        /// Checks to see if the SQLite databases exist, should only exist on the server
        /// </summary>
        public static bool DoSQLiteDatabasesExist()
        {
            try
            {
                // Only the "0" subfolder of the server data directory is checked.
                string[] files = Directory.GetFiles(Path.Combine(SQLiteSharedDAO.GetDataDirectoryServer(), "0"), "*.edb"); // list of database files
                // Needs at least two .edb files; exactly one file returns false.
                if (files != null && files.Length > 1)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // database may not yet exist (1st run)
            }

            return false;
        }

        #region Data members

        /// <summary>
        /// The database key bytes. Changing them makes every existing file that was keyed with them
        /// impossible to open.
        /// </summary>
        private static byte[] _gdbp = new byte[]{0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 
                                                 0x0c, 0x0d, 0x0e, 0x0f};


        #endregion Data members
        #endregion SQLite Data Access
    }
}
