// Stand-in for the product's own server (not in the tree, can't be had): the watched imports an
// administrator keeps (no folder is watched: only the files in it when saved are imported) and the import of a Windows folder run on
// the server, which the client starts and then polls for its status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using weldeRel.Classes;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        #region Watched imports

        public List<AldenoWatchedImport> DocGetWatchedImports(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return ProductServerStore.Copy(_store.WatchedImports.Values.ToList());
            }
        }

        /// <summary>
        /// Adds a watched import (Id of 0 or less) or replaces one; its destination must be a
        /// drawer or folder. When a new one says so, the files already in its folder are stored
        /// there (and then deleted when it says so); files added later are not.
        /// </summary>
        public AldenoWatchedImport DocSaveWatchedImport(long currentUserID, AldenoWatchedImport import)
        {
            RequireSession(currentUserID);
            AldenoDoc destination;
            AldenoWatchedImport saved;
            bool isNew = import.Id <= 0;
            lock (_store.Lock)
            {
                if (!_store.Docs.TryGetValue(import.DestinationDocId, out destination) || !(destination is AldenoDirectory) || destination.DateDeleted != default(DateTime))
                {
                    throw Fault(AldenoServerError.ErrorCode.ParentIdNotFound);
                }
                saved = ProductServerStore.Copy(import);
                if (isNew)
                {
                    saved.Id = _store.NextID(ProductServerStore.WatchedImportKind);
                }
                _store.WatchedImports[saved.Id] = saved;
            }
            if (isNew && saved.ImportExisting)
            {
                foreach (var file in new DirectoryInfo(saved.WindowsDirPath).GetFiles())
                {
                    RecognitionStoreFile(currentUserID, file, destination.CabinetID, destination.DocID, null);
                    if (saved.DeleteOriginal)
                    {
                        file.Delete();
                    }
                }
            }
            return ProductServerStore.Copy(saved);
        }

        public void DocDeleteWatchedImport(long currentUserID, long importId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.WatchedImports.Remove(importId);
            }
        }

        #endregion

        #region Import from Windows

        /// <summary>
        /// Starts the import and returns: each folder directly under path becomes a drawer of the
        /// cabinet (a drawer of the same name is skipped, or the new one named "name(1)" …), the
        /// folders below it folders, and their files files, all with the given profile; files
        /// directly under path are not imported. One import runs at a time.
        /// </summary>
        public void ImportFromWindowsOnServer(long currentUserID, string path, long cabinetID, bool applyProfileToAll, AldenoProfile profile, bool skipDuplicateNamesDrawers)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetCabinet(cabinetID);
                if (_store.ImportStatus.CurrentlyPerformingImport)
                {
                    return;
                }
                _store.ImportStatus = new ServerImportStatus { CurrentlyPerformingImport = true };
            }
            Task.Factory.StartNew(() =>
            {
                var errors = new List<string>();
                try
                {
                    var drawers = new DirectoryInfo(path).GetDirectories();
                    lock (_store.Lock)
                    {
                        _store.ImportStatus.DrawerTotal = drawers.Length;
                    }
                    foreach (var directory in drawers)
                    {
                        RecognitionImportDirectory(currentUserID, directory, cabinetID, -1, profile, skipDuplicateNamesDrawers, errors);
                        lock (_store.Lock)
                        {
                            _store.ImportStatus.DrawersImported++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(string.Format("Error importing: {0}", ex.Message));
                }
                lock (_store.Lock)
                {
                    _store.ImportStatus.ErrorMessages = errors;
                    _store.ImportStatus.CurrentlyPerformingImport = false;
                }
            });
        }

        /// <summary>
        /// Saves one folder as a drawer (parentID -1) or folder, then what is under it; the
        /// failures go into errors.
        /// </summary>
        private void RecognitionImportDirectory(long currentUserID, DirectoryInfo directory, long cabinetID, long parentID, AldenoProfile profile,
            bool skipDuplicateNamesDrawers, List<string> errors)
        {
            AldenoDirectory saved;
            try
            {
                var drawer = parentID == -1 ? new AldenoDrawer() : null;
                var doc = drawer ?? new AldenoDirectory();
                doc.CabinetID = cabinetID;
                doc.ParentID = parentID;
                doc.DisplayName = directory.Name;
                doc.ProfileID = profile.ProfileID;
                doc.Profile = profile;
                try
                {
                    saved = drawer != null ? SaveDirectory(currentUserID, drawer) : SaveDirectory(currentUserID, doc);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (drawer == null || ex.Detail.Error != AldenoServerError.ErrorCode.DuplicateName)
                    {
                        throw;
                    }
                    if (skipDuplicateNamesDrawers)
                    {
                        return;
                    }
                    lock (_store.Lock)
                    {
                        drawer.DisplayName = FreeDrawerName(cabinetID, directory.Name);
                        saved = SaveDirectory(currentUserID, drawer);
                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add(string.Format("Error importing {0}: {1}", directory.FullName, ex.Message));
                return;
            }
            foreach (var subDirectory in directory.GetDirectories())
            {
                RecognitionImportDirectory(currentUserID, subDirectory, cabinetID, saved.DocID, profile, skipDuplicateNamesDrawers, errors);
            }
            foreach (var file in directory.GetFiles())
            {
                try
                {
                    RecognitionStoreFile(currentUserID, file, cabinetID, saved.DocID, profile);
                    lock (_store.Lock)
                    {
                        _store.ImportStatus.FilesImported++;
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(string.Format("Error importing {0}: {1}", file.FullName, ex.Message));
                }
            }
        }

        /// <summary>
        /// Stores a file of the Windows file system under a drawer or folder, with the profile
        /// given (none when null).
        /// </summary>
        private void RecognitionStoreFile(long currentUserID, FileInfo file, long cabinetID, long parentID, AldenoProfile profile)
        {
            using (var stream = file.OpenRead())
            {
                var stored = new AldenoFile { DisplayName = file.Name, CabinetID = cabinetID, ParentID = parentID, Profile = profile, ExistingDocID = -1 };
                if (profile != null)
                {
                    stored.ProfileID = profile.ProfileID;
                }
                DocStoreFile(new AldenoFileStream { File = stored, Stream = stream, Action = ActionToExisting.None, UserID = currentUserID });
            }
        }

        public ServerImportStatus GetServerImportStatus(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return ProductServerStore.Copy(_store.ImportStatus);
            }
        }

        #endregion
    }
}
