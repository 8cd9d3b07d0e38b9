// Stand-in for the product's own server (not in the tree, can't be had): the retention update the
// client asks for after each delete, and what other jobs of its ask without a licence (a new
// item's rights, a doc's parent and drawer, the cabinets' statistics and drawers, the rights
// editor's push-down), each on the in-memory store. It holds no retention licence
// (KeyEnabledRetention is never set), so the retention handling the client offers only under
// that key stays unimplemented.
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        #region Retention

        /// <summary>
        /// Retention is not enabled without its licence key, so no retention items are kept to
        /// update.
        /// </summary>
        public void UpdateRetentionItems(long currentUserID)
        {
            RequireSession(currentUserID);
        }

        #endregion

        #region Lookups

        /// <summary>
        /// The docs again, each with the given user's rights on it as its Permissions.
        /// </summary>
        public AldenoDoc[] DocGetPermissionsByUserID(long currentUserID, long userID, List<AldenoDoc> docs)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return docs.Select(d =>
                {
                    AldenoDoc stored;
                    if (!_store.Docs.TryGetValue(d.DocID, out stored) || stored.DateDeleted != default(DateTime))
                    {
                        throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                    }
                    return Output(stored, userID);
                }).ToArray();
            }
        }

        /// <summary>
        /// The drawer a doc is in (a drawer is its own), or null.
        /// </summary>
        public AldenoDrawer DocGetDocParentDrawer(long currentUserID, long docID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                _store.Docs.TryGetValue(docID, out doc);
                while (doc != null && !(doc is AldenoDrawer))
                {
                    doc = Parent(doc);
                }
                return doc == null ? null : Output((AldenoDrawer)doc, currentUserID);
            }
        }

        /// <summary>
        /// The drawer or folder a doc is directly in, or null.
        /// </summary>
        public AldenoDirectory DocGetParentByChildId(long currentUserID, long childID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc child;
                var parent = _store.Docs.TryGetValue(childID, out child) ? Parent(child) as AldenoDirectory : null;
                return parent == null ? null : Output(parent, currentUserID);
            }
        }

        /// <summary>
        /// Each cabinet's drawers, folders and files, present and deleted, and the bytes its files'
        /// versions take.
        /// </summary>
        public List<AldenoCabinetStatistics> CabinetGetAllStatistics(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Cabinets.Values.Where(c => c.DateDeleted == default(DateTime)).OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase).Select(c =>
                {
                    var docs = _store.Docs.Values.Where(d => d.CabinetID == c.CabinetID).ToList();
                    var drawers = docs.OfType<AldenoDrawer>().ToList();
                    var folders = docs.OfType<AldenoDirectory>().Where(d => !(d is AldenoDrawer)).ToList();
                    var files = docs.OfType<AldenoFile>().ToList();
                    var statistics = new AldenoCabinetStatistics(c.CabinetID, c.Name);
                    statistics.Drawers = drawers.Count(d => d.DateDeleted == default(DateTime));
                    statistics.DrawersDeleted = drawers.Count - statistics.Drawers;
                    statistics.Folders = folders.Count(d => d.DateDeleted == default(DateTime));
                    statistics.FoldersDeleted = folders.Count - statistics.Folders;
                    statistics.Files = files.Count(d => d.DateDeleted == default(DateTime));
                    statistics.FilesDeleted = files.Count - statistics.Files;
                    statistics.FilesDiskSpaceBytes = files.Sum(f => _store.FileVersions.ContainsKey(f.DocID) ? _store.FileVersions[f.DocID].Sum(v => (long)v.Contents.Length) : 0);
                    return statistics;
                }).ToList();
            }
        }

        /// <summary>
        /// Every drawer of a cabinet still stored, deleted ones too (a purged one is gone).
        /// </summary>
        public AldenoDirectoriesAndFiles DocGetAllNonPurgedDrawersByCabinet(long currentUserID, long cabinetID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetCabinet(cabinetID);
                var result = new AldenoDirectoriesAndFiles();
                result.Drawers.AddRange(_store.Docs.Values.OfType<AldenoDrawer>().Where(d => d.CabinetID == cabinetID)
                    .OrderBy(d => d.DisplayName, StringComparer.OrdinalIgnoreCase).Select(d => Output(d, currentUserID)));
                return result;
            }
        }

        #endregion

        #region Batch permissions

        /// <summary>
        /// The rights editor's "push down": each doc and everything under it get the permissions.
        /// Nothing goes wrong here, so no messages are returned.
        /// </summary>
        public List<string> PushDownPermissions(long currentUserID, List<AldenoDoc> docs, List<AldenoDocPermissions> permissions)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                foreach (var doc in _store.Docs.Values.Where(d => docs.Any(doc => doc.DocID == d.DocID || IsUnder(d, doc.DocID))))
                {
                    doc.AllUserPermissions = ProductServerStore.Copy(permissions) ?? new List<AldenoDocPermissions>();
                }
                return new List<string>();
            }
        }

        #endregion
    }
}
