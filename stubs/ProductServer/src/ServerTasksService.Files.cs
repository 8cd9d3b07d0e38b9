// Stand-in for the product's own server (not in the tree, can't be had): the operations the
// client's file jobs call (open by ID, the logical path, saving a file's record, delete, the
// recycle bin, move and copy, comments), each doing its work on the in-memory store.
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
        #region Lookups

        /// <summary>
        /// The file of that ID, or null when there is none (or it was deleted).
        /// </summary>
        public AldenoFile DocGetAldenoFile(long docID, long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                _store.Docs.TryGetValue(docID, out doc);
                var file = doc as AldenoFile;
                return file == null || file.DateDeleted != default(DateTime) ? null : Output(file, currentUserID);
            }
        }

        /// <summary>
        /// "Cabinet\Drawer\Folder", down to the doc's parent, or to the doc itself with
        /// includeDocName.
        /// </summary>
        public string DocGetLogicalPath(long currentUserID, long docID, bool includeDocName)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                if (!_store.Docs.TryGetValue(docID, out doc))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                var names = new List<string>();
                for (var current = includeDocName ? doc : Parent(doc); current != null; current = Parent(current))
                {
                    names.Insert(0, current.DisplayName);
                }
                names.Insert(0, GetCabinet(doc.CabinetID).Name);
                return string.Join("\\", names);
            }
        }

        private AldenoDoc Parent(AldenoDoc doc)
        {
            AldenoDoc parent;
            return _store.Docs.TryGetValue(doc.ParentID, out parent) ? parent : null;
        }

        /// <summary>
        /// The drawer, folder or file of that name (case ignored) directly under the parent, or null.
        /// </summary>
        public AldenoDoc DocGetDocByNameAndParentId(long currentUserID, string docName, long parentID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var doc = _store.Docs.Values.FirstOrDefault(d => d.ParentID == parentID && d.DateDeleted == default(DateTime) && SameName(d.DisplayName, docName));
                return doc == null ? null : Output(doc, currentUserID);
            }
        }

        #endregion

        #region Saving and deleting

        /// <summary>
        /// Saves a stored file's record (name, retention …) as sent; its place, contents and
        /// creation stay. Names are unique among the files of a parent (case ignored).
        /// </summary>
        public AldenoFile DocSaveFileToDB(AldenoFile file, long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc existing;
                if (!_store.Docs.TryGetValue(file.DocID, out existing) || !(existing is AldenoFile) || existing.DateDeleted != default(DateTime))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                if (string.IsNullOrWhiteSpace(file.DisplayName))
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                if (_store.Docs.Values.Any(d => d.DocID != file.DocID && d is AldenoFile && d.ParentID == existing.ParentID &&
                    d.DateDeleted == default(DateTime) && SameName(d.DisplayName, file.DisplayName)))
                {
                    throw Fault(AldenoServerError.ErrorCode.DuplicateName);
                }
                var saved = ProductServerStore.Copy(file);
                saved.CabinetID = existing.CabinetID;
                saved.ParentID = existing.ParentID;
                saved.DocType = existing.DocType;
                saved.SizeInBytes = existing.SizeInBytes;
                saved.DateCreated = existing.DateCreated;
                saved.CreatedByUserID = existing.CreatedByUserID;
                return Keep(saved, currentUserID);
            }
        }

        /// <summary>
        /// Marks the doc deleted: it leaves the lists (its children with it) and stays in the
        /// recycle bin until restored or purged.
        /// </summary>
        private bool Delete(long currentUserID, long docID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                if (!_store.Docs.TryGetValue(docID, out doc) || doc.DateDeleted != default(DateTime))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                doc.DateDeleted = DateTime.Now;
                doc.DeletedByUserID = currentUserID;
                return true;
            }
        }

        public bool DocDeleteFile(AldenoFile file, long currentUserID)
        {
            return Delete(currentUserID, file.DocID);
        }

        public bool DocDeleteDirectory(AldenoDirectory directory, long currentUserID)
        {
            return Delete(currentUserID, directory.DocID);
        }

        public bool DocDeleteDrawer(AldenoDrawer drawer, long currentUserID)
        {
            return Delete(currentUserID, drawer.DocID);
        }

        #endregion

        #region Recycle bin

        private List<AldenoDoc> Deleted(long currentUserID, Func<AldenoDoc, bool> where)
        {
            return _store.Docs.Values.Where(d => d.DateDeleted != default(DateTime) && where(d))
                .OrderBy(d => d.DisplayName, StringComparer.OrdinalIgnoreCase).Select(d => Output(d, currentUserID)).ToList();
        }

        private bool IsUnder(AldenoDoc doc, long ancestorID)
        {
            for (var current = Parent(doc); current != null; current = Parent(current))
            {
                if (current.DocID == ancestorID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The deleted drawers, folders and files of a cabinet.
        /// </summary>
        public List<AldenoDoc> DocGetDeletedDocsByCabinet(long currentUserID, long cabinetId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return Deleted(currentUserID, d => d.CabinetID == cabinetId);
            }
        }

        /// <summary>
        /// The deleted folders and files anywhere under a drawer or folder.
        /// </summary>
        public List<AldenoDoc> DocGetDeletedDocsUnderParent(long currentUserID, long parentId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return Deleted(currentUserID, d => IsUnder(d, parentId));
            }
        }

        /// <summary>
        /// Brings deleted docs back where they were; false when one of them is not deleted.
        /// </summary>
        public bool DocBatchRestoreDeletedItems(long currentUserID, List<long> docIDs)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var docs = DeletedDocs(docIDs);
                if (docs == null)
                {
                    return false;
                }
                foreach (var doc in docs)
                {
                    doc.DateDeleted = default(DateTime);
                    doc.DeletedByUserID = 0;
                }
                return true;
            }
        }

        /// <summary>
        /// Removes deleted docs for good, with everything under them, their versions and
        /// comments; false when one of them is not deleted.
        /// </summary>
        public bool DocBatchPurgeDeletedItems(long currentUserID, List<long> docIDs)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var docs = DeletedDocs(docIDs);
                if (docs == null)
                {
                    return false;
                }
                Purge(_store.Docs.Values.Where(d => docs.Any(doc => doc.DocID == d.DocID || IsUnder(d, doc.DocID))).Select(d => d.DocID).ToList());
                return true;
            }
        }

        /// <summary>
        /// Removes docs for good, with their versions, backup entries and comments.
        /// </summary>
        private void Purge(List<long> purged)
        {
            foreach (var docID in purged)
            {
                _store.Docs.Remove(docID);
                _store.FileVersions.Remove(docID);
                _store.BackupQueue.RemoveAll(i => i.docID == docID);
            }
            foreach (var comment in _store.Comments.Values.Where(c => purged.Contains(c.DocID)).ToList())
            {
                _store.Comments.Remove(comment.CommentID);
            }
        }

        private List<AldenoDoc> DeletedDocs(List<long> docIDs)
        {
            var docs = new List<AldenoDoc>();
            foreach (var docID in docIDs)
            {
                AldenoDoc doc;
                if (!_store.Docs.TryGetValue(docID, out doc) || doc.DateDeleted == default(DateTime))
                {
                    return null;
                }
                docs.Add(doc);
            }
            return docs;
        }

        #endregion

        #region Moving and copying

        /// <summary>
        /// Moves a folder or file under another drawer or folder, or copies it there (a folder
        /// with its contents when copyChildren); a name taken there gets a number. The item
        /// takes the permissions given, if any.
        /// </summary>
        public AldenoDoc DocMoveItem(long currentUserID, AldenoDoc doc, long destinationParentID, MoveType moveType, bool copyChildren, List<AldenoDocPermissions> permissions)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc item;
                if (!_store.Docs.TryGetValue(doc.DocID, out item) || item is AldenoDrawer || item.DateDeleted != default(DateTime))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                AldenoDoc parent;
                if (!_store.Docs.TryGetValue(destinationParentID, out parent) || !(parent is AldenoDirectory) || parent.DateDeleted != default(DateTime))
                {
                    throw Fault(AldenoServerError.ErrorCode.ParentIdNotFound);
                }
                if (parent.DocID == item.DocID || IsUnder(parent, item.DocID))
                {
                    throw Fault(AldenoServerError.ErrorCode.MoveToDescendant);
                }
                return Output(Place(currentUserID, item, parent.CabinetID, parent.DocID, moveType, copyChildren, permissions), currentUserID);
            }
        }

        /// <summary>
        /// Moves a drawer with its contents to another cabinet, or copies it there (with its
        /// contents when copyChildren); a name taken there gets a number.
        /// </summary>
        public AldenoDrawer DocMoveDrawer(long currentUserID, AldenoDrawer drawer, long destinationCabinetID, MoveType moveType, bool copyChildren, List<AldenoDocPermissions> permissions)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc item;
                if (!_store.Docs.TryGetValue(drawer.DocID, out item) || !(item is AldenoDrawer) || item.DateDeleted != default(DateTime))
                {
                    throw Fault(AldenoServerError.ErrorCode.DrawerNoLongerExists);
                }
                GetCabinet(destinationCabinetID);
                return (AldenoDrawer)Output(Place(currentUserID, item, destinationCabinetID, -1, moveType, copyChildren, permissions), currentUserID);
            }
        }

        private AldenoDoc Place(long currentUserID, AldenoDoc item, long cabinetID, long parentID, MoveType moveType, bool copyChildren, List<AldenoDocPermissions> permissions)
        {
            var placed = item;
            if (moveType == MoveType.Copy)
            {
                placed = ProductServerStore.Copy(item);
                placed.DocID = _store.NextID(ProductServerStore.DocKind);
                placed.DateCreated = DateTime.Now;
                placed.CreatedByUserID = currentUserID;
                if (placed.Profile != null)
                {
                    placed.Profile.DocID = placed.DocID;
                }
                _store.Docs[placed.DocID] = placed;
                List<FileVersion> versions;
                if (_store.FileVersions.TryGetValue(item.DocID, out versions))
                {
                    _store.FileVersions[placed.DocID] = versions.ConvertAll(v => new FileVersion { Number = v.Number, Contents = v.Contents, DateStored = v.DateStored, StoredByUserID = v.StoredByUserID });
                }
            }
            var otherCabinet = placed.CabinetID != cabinetID;
            if (otherCabinet || placed.ParentID != parentID || placed != item)
            {
                var taken = _store.Docs.Values.Any(d => d.DocID != placed.DocID && d.CabinetID == cabinetID && d.ParentID == parentID &&
                    d.DateDeleted == default(DateTime) && (d is AldenoDrawer) == (placed is AldenoDrawer) && SameName(d.DisplayName, placed.DisplayName));
                placed.CabinetID = cabinetID;
                placed.ParentID = parentID;
                if (taken)
                {
                    placed.DisplayName = placed is AldenoDrawer ? FreeDrawerName(cabinetID, placed.DisplayName) : FreeName(parentID, placed.DisplayName);
                }
            }
            if (permissions != null)
            {
                placed.AllUserPermissions = ProductServerStore.Copy(permissions);
            }
            placed.DateModified = DateTime.Now;
            placed.ModifiedByUserID = currentUserID;

            // A move takes the contents along; only a move to another cabinet changes them.
            if (moveType == MoveType.Copy ? copyChildren : otherCabinet)
            {
                var children = _store.Docs.Values.Where(d => d.ParentID == item.DocID && d.DateDeleted == default(DateTime)).ToList();
                foreach (var child in children)
                {
                    Place(currentUserID, child, cabinetID, placed.DocID, moveType, true, null);
                }
            }
            return placed;
        }

        private string FreeDrawerName(long cabinetID, string displayName)
        {
            for (int i = 1; ; i++)
            {
                var candidate = string.Format("{0}({1})", displayName, i);
                if (!_store.Docs.Values.Any(d => d is AldenoDrawer && d.CabinetID == cabinetID && d.DateDeleted == default(DateTime) && SameName(d.DisplayName, candidate)))
                {
                    return candidate;
                }
            }
        }

        #endregion

        #region Comments

        /// <summary>
        /// Adds a comment to a doc (CommentID of 0 or less) or replaces one.
        /// </summary>
        public AldenoComment DocSaveComment(long currentUserID, AldenoComment comment)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                if (!_store.Docs.ContainsKey(comment.DocID))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                var saved = ProductServerStore.Copy(comment);
                if (saved.CommentID <= 0)
                {
                    saved.CommentID = _store.NextID(ProductServerStore.CommentKind);
                }
                else if (!_store.Comments.ContainsKey(saved.CommentID))
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                _store.Comments[saved.CommentID] = saved;
                return ProductServerStore.Copy(saved);
            }
        }

        /// <summary>
        /// False when there was no such comment.
        /// </summary>
        public bool DocDeleteComment(long currentUserID, AldenoComment comment)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Comments.Remove(comment.CommentID);
            }
        }

        /// <summary>
        /// A doc's comments, oldest first.
        /// </summary>
        public List<AldenoComment> DocGetAllCommentsByDoc(long currentUserID, long docID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Comments.Values.Where(c => c.DocID == docID).OrderBy(c => c.CreatedDate).ThenBy(c => c.CommentID)
                    .Select(ProductServerStore.Copy).ToList();
            }
        }

        #endregion
    }
}
