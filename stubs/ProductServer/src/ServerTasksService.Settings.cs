// Stand-in for the product's own server (not in the tree, can't be had): the operations of the
// administrator's settings (server settings, database provider, backup), the system messages
// and the OCR and full-text queues, each doing its work on the in-memory store. No OCR service
// or indexer runs beside it: queued files wait. It holds no licence: licence keys are kept as
// given and grant nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Classes;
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
