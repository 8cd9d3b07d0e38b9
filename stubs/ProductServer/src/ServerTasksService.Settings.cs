// Stand-in for the product's own server (not in the tree, can't be had): the operations of the
// administrator's settings (server settings, database provider, backup), the online backup queue,
// the system messages and the OCR and full-text queues, each doing its work on the in-memory
// store. No OCR service, indexer or backup service runs beside it: queued files wait. It holds
// no licence: licence keys are kept as given and grant nothing. Its data stays in memory: it
// tries a SQL Server connection the administrator typed, but moves or imports no database.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Classes;
using weldeRel.Classes.Data;
using weldeRel.Classes.Data.Backup;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Settings;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        #region Server settings

        /// <summary>
        /// Keeps each setting of the XML ServerSettings sends (base64 values under their key
        /// numbers), whatever part of them the type names. The values the server derives from its
        /// licence (features on, licence counts, validity, trial end) are not taken from a client.
        /// </summary>
        public bool ServerSaveSettings(long currentUserID, string settings, AldenoServerSettingsType type, bool untrackedAuditLogs)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                foreach (var setting in XDocument.Parse(settings).Root.Element("Settings").Elements("Setting"))
                {
                    var key = (SettingsServer)int.Parse(setting.Attribute("e").Value);
                    if (!SettingsFromLicence(key))
                    {
                        _store.ServerSettingValues[key] = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(setting.Value));
                    }
                }
                return true;
            }
        }

        private static bool SettingsFromLicence(SettingsServer key)
        {
            var name = key.ToString();
            return name.StartsWith("KeyEnabled") || name.EndsWith("Licenses") || key == SettingsServer.ServerValid || key == SettingsServer.TrialExpireDate;
        }

        /// <summary>
        /// The provider the server runs on: the stand-in keeps its data in memory and never
        /// switches, so the product's default; another one chosen in the settings waits for a
        /// restart.
        /// </summary>
        public AldenoDatabaseProviderSelection GetCurrentDatabaseProvider(long currentUserID)
        {
            RequireSession(currentUserID);
            return AldenoDatabaseProviderSelection.SQLite;
        }

        /// <summary>
        /// No legacy viewer is installed beside the stand-in.
        /// </summary>
        public bool ServerLegacyViewerValid(long currentUserID)
        {
            RequireSession(currentUserID);
            return false;
        }

        public BackupSettings BackupGetSettings(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return ProductServerStore.Copy(_store.BackupSettings);
            }
        }

        public bool BackupSaveSettings(long currentUserID, BackupSettings settings)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.BackupSettings = ProductServerStore.Copy(settings);
                return true;
            }
        }

        /// <summary>
        /// Tries the connection to SQL Server with what the administrator typed (or the custom
        /// connection string), a short wait; the error's text, or empty when it opened.
        /// </summary>
        public string TestMsSqlConnection(long currentUserID, string serverAddress, string databaseName, bool useIntegratedAuthentication, string userName, string userPassword, string customConnectionString)
        {
            RequireSession(currentUserID);
            try
            {
                var builder = string.IsNullOrWhiteSpace(customConnectionString)
                    ? new SqlConnectionStringBuilder { DataSource = serverAddress, InitialCatalog = databaseName, IntegratedSecurity = useIntegratedAuthentication, ConnectTimeout = 5 }
                    : new SqlConnectionStringBuilder(customConnectionString);
                if (string.IsNullOrWhiteSpace(customConnectionString) && !useIntegratedAuthentication)
                {
                    builder.UserID = userName;
                    builder.Password = userPassword;
                }
                using (var connection = new SqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The stand-in keeps its data in memory: it moves no administrator to another database
        /// and imports none.
        /// </summary>
        public void MoveAdminToNewDB(long currentUserID)
        {
            RequireSession(currentUserID);
            throw Fault(AldenoServerError.ErrorCode.GenericError);
        }

        public void ServerImportDatabase(long currentUserID, AldenoDatabaseProviderSelection sourceDb, string dbSettingsXml)
        {
            RequireSession(currentUserID);
            throw Fault(AldenoServerError.ErrorCode.GenericError);
        }

        #endregion

        #region Online backup queue

        /// <summary>
        /// Queues a drawer, folder or file (once) for the online backup. No backup service runs
        /// beside the stand-in: queued items wait until removed or cleared.
        /// </summary>
        private void QueueForBackup(long docID, bool isNew)
        {
            if (!_store.BackupQueue.Exists(i => i.docID == docID))
            {
                _store.BackupQueue.Add(new BackupQueueItem { ID = _store.NextID(ProductServerStore.BackupQueueKind), docID = docID, SpecifiedBackupAction = isNew ? "Create" : "Update", Status = "Waiting" });
            }
        }

        /// <summary>
        /// A page (from 0) of the queue, each item with its doc's name.
        /// </summary>
        public List<BackupQueueItem> GetCurrentBackupQueue(long currentUserID, int page, int limit)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.BackupQueue.Skip(page * limit).Take(limit).Select(i =>
                {
                    var item = ProductServerStore.Copy(i);
                    item.DocName = _store.Docs[i.docID].DisplayName;
                    return item;
                }).ToList();
            }
        }

        public int GetBackupQueueCount(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.BackupQueue.Count;
            }
        }

        /// <summary>
        /// The audit entries of the backup (its item's actions).
        /// </summary>
        public int GetBackUpAuditLogCount(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.AuditLogs.Count(l => l.ItemActionValue - l.ItemActionValue % 1000 == (long)AldenoAuditLogItem.Backup);
            }
        }

        /// <summary>
        /// The full backup queues every drawer, folder and file not deleted as new before it
        /// answers, so none is running after; nothing was backed up online to clear.
        /// </summary>
        public void InitializeCloudViewBackup(long currentUserID, bool cleanPreviousBackup)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                foreach (var doc in _store.Docs.Values.Where(d => d.DateDeleted == default(DateTime)).OrderBy(d => d.DocID).ToList())
                {
                    QueueForBackup(doc.DocID, true);
                }
                _store.InitialBackupResult = new InitBackupResult { InitializeSuccess = true, ClearPreviousBackupsSuccess = true };
            }
        }

        public bool IsInitialBackupRunning(long currentUserID)
        {
            RequireSession(currentUserID);
            return false;
        }

        /// <summary>
        /// The result of the last full backup started; none before the first.
        /// </summary>
        public InitBackupResult GetInitialBackupResult(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return ProductServerStore.Copy(_store.InitialBackupResult);
            }
        }

        /// <summary>
        /// A retried item is queued again at the end, waiting; false when it is not queued.
        /// </summary>
        public bool RetryBackupQueuedItem(long currentUserID, long itemId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var item = _store.BackupQueue.Find(i => i.ID == itemId);
                if (item == null)
                {
                    return false;
                }
                _store.BackupQueue.Remove(item);
                _store.BackupQueue.Add(item);
                item.Status = "Waiting";
                return true;
            }
        }

        public bool RetryAllBackupQueuedItems(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.BackupQueue.ForEach(i => i.Status = "Waiting");
                return true;
            }
        }

        /// <summary>
        /// Takes the item off the queue, logged as removed from the backup queue; false when it
        /// is not queued.
        /// </summary>
        public bool RemoveBackupQueuedItem(long currentUserID, long itemId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var item = _store.BackupQueue.Find(i => i.ID == itemId);
                if (item == null)
                {
                    return false;
                }
                RemoveFromBackupQueue(currentUserID, item);
                return true;
            }
        }

        public bool ClearBackupQueue(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.BackupQueue.ToList().ForEach(i => RemoveFromBackupQueue(currentUserID, i));
                return true;
            }
        }

        private void RemoveFromBackupQueue(long currentUserID, BackupQueueItem item)
        {
            _store.BackupQueue.Remove(item);
            var doc = _store.Docs[item.docID];
            AuditAddDocLog(currentUserID, doc.DocID, doc.CabinetID, AldenoAuditLogItem.Backup, AldenoAuditLogAction.CloudViewRemoveFromQueue, doc.DisplayName);
        }

        #endregion

        #region System messages

        /// <summary>
        /// The stored messages to the signed-in user, oldest first.
        /// </summary>
        public List<AldenoSystemMessage> UserGetSystemMessages(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.SystemMessages.Values.Where(m => m.UserId == currentUserID).OrderBy(m => m.MessageID).Select(ProductServerStore.Copy).ToList();
            }
        }

        /// <summary>
        /// Stores a message to the user it names; a new one (MessageID of 0 or less) gets an ID.
        /// </summary>
        public void UserSaveSystemMessage(long currentUserID, AldenoSystemMessage message)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var saved = ProductServerStore.Copy(message);
                if (saved.MessageID <= 0)
                {
                    saved.MessageID = _store.NextID(ProductServerStore.SystemMessageKind);
                }
                _store.SystemMessages[saved.MessageID] = saved;
            }
        }

        public void UserDeleteSystemMessage(long currentUserID, long messageId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.SystemMessages.Remove(messageId);
            }
        }

        #endregion

        #region OCR and full-text queues

        /// <summary>
        /// The files of the cabinet (not deleted, not queued yet) join the end of the queue.
        /// </summary>
        private void SettingsQueueCabinet(long cabId, List<long> queued, Action<long> add)
        {
            GetCabinet(cabId);
            foreach (var doc in _store.Docs.Values.Where(d => d is AldenoFile && d.CabinetID == cabId && d.DateDeleted == default(DateTime) && !queued.Contains(d.DocID)).OrderBy(d => d.DocID).ToList())
            {
                add(doc.DocID);
            }
        }

        /// <summary>
        /// Whether the queued file is still there (not deleted or purged).
        /// </summary>
        private bool SettingsQueuedFileExists(long docID)
        {
            AldenoDoc doc;
            return _store.Docs.TryGetValue(docID, out doc) && doc.DateDeleted == default(DateTime);
        }

        public bool CabinetAddAllFilesToOcrQueue(long currentUserID, long cabId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                SettingsQueueCabinet(cabId, _store.OcrQueue.ConvertAll(i => i.DocID), id => _store.OcrQueue.Add(new AldenoOcrQueueItem(id, null)));
                return true;
            }
        }

        public bool CabinetAddAllFilesToFtsQueue(long currentUserID, long cabId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                SettingsQueueCabinet(cabId, _store.FtsQueue.ConvertAll(i => i.DocID), id => _store.FtsQueue.Add(new AldenoFtsQueueItem(id, null)));
                return true;
            }
        }

        /// <summary>
        /// Each queued file with the time it was queued, in queue order.
        /// </summary>
        public List<AldenoOcrQueueItem> DocGetOcrQueueItems(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.OcrQueue.Where(i => SettingsQueuedFileExists(i.DocID)).Select(i =>
                {
                    var item = ProductServerStore.Copy(i);
                    item.Doc = Output(_store.Docs[i.DocID], currentUserID);
                    return item;
                }).ToList();
            }
        }

        public long DocGetOcrQueueCount(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.OcrQueue.Count(i => SettingsQueuedFileExists(i.DocID));
            }
        }

        public void DocRemoveOcrQueueItem(long currentUserID, long docID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.OcrQueue.RemoveAll(i => i.DocID == docID);
            }
        }

        public List<AldenoFtsQueueItem> DocGetFtsQueueItems(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.FtsQueue.Where(i => SettingsQueuedFileExists(i.DocID)).Select(i =>
                {
                    var item = ProductServerStore.Copy(i);
                    item.Doc = Output(_store.Docs[i.DocID], currentUserID);
                    return item;
                }).ToList();
            }
        }

        public long DocGetFtsQueueCount(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.FtsQueue.Count(i => SettingsQueuedFileExists(i.DocID));
            }
        }

        public void DocRemoveFtsQueueItem(long currentUserID, long docID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.FtsQueue.RemoveAll(i => i.DocID == docID);
            }
        }

        /// <summary>
        /// No OCR service runs beside the stand-in.
        /// </summary>
        public OcrStatus OcrGetStatus(long currentUserID)
        {
            RequireSession(currentUserID);
            return OcrStatus.NoService;
        }

        /// <summary>
        /// The pages the OCR licence still allows: none, as no licence is held.
        /// </summary>
        public long OcrGetRemainingCount(long currentUserID)
        {
            RequireSession(currentUserID);
            return 0;
        }

        #endregion
    }
}
