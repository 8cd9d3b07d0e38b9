using System;
using System.Collections.Generic;
using DataAccess;
using DataAccess.EntityModel;
using BusinessLogic.Converters;
using weldeRel.Classes;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using gardeNix;
using gardeNix.Models;
using ZonalOcrLogger;

namespace BusinessLogic.Folder
{
    /// <summary>
    /// Chooses one FolderAccessor for the login mode and forwards every folder call to it, so
    /// callers stay independent of desktop, online or express storage.
    /// </summary>
    public class FolderAccessorManager
    {
        private FolderAccessor folderAccessor;
        /// <summary>
        /// Process-wide single instance; the first GetInstance(loginMode) call fixes the login mode
        /// for the rest of the process.
        /// </summary>
        private static FolderAccessorManager folderAccessorManager = null;

        /// <summary>
        /// Only the express accessor has a cache switch; for desktop and online accessors this call
        /// has no effect.
        /// </summary>
        public void SetShouldCache(bool shouldCache)
        {
            if (folderAccessor is ExpressFolderAccessor)
            {
                ((ExpressFolderAccessor)folderAccessor).SetShouldCache(shouldCache);
            }
        }

        /// <summary>
        /// Each mode is checked on its own; a mode matching none of the three leaves folderAccessor
        /// null, and every forwarding method then throws NullReferenceException.
        /// </summary>
        public FolderAccessorManager(Enums.LoginMode loginMode)
        {
            if (loginMode == Enums.LoginMode.Desktop)
            {
                folderAccessor = new DesktopFolderAccessor();
            }

            if (loginMode == Enums.LoginMode.AldenoOnline)
            {
                folderAccessor = new OnlineFolderAccessor();
            }

            if (loginMode == Enums.LoginMode.Utopia)
            {
                folderAccessor = new ExpressFolderAccessor();
            }
        }

        /// <summary>
        /// The loginMode argument only matters on the first call; later calls return the existing
        /// instance even if they pass a different mode. Not synchronised, so two threads on the
        /// first call can each build one.
        /// </summary>
        public static FolderAccessorManager GetInstance(Enums.LoginMode loginMode)
        {
            if (folderAccessorManager == null)
            {
                folderAccessorManager = new FolderAccessorManager(loginMode);
            }

            return folderAccessorManager;
        }

        /// <summary>
        /// Throws unless GetInstance(loginMode) has already run, so the mode must be set at startup
        /// before this overload is used.
        /// </summary>
        public static FolderAccessorManager GetInstance()
        {
            if (folderAccessorManager == null)
            {
                throw new Exception("please initialize folderAccessorManager object before using it");
            }

            return folderAccessorManager;
        }
        /// <summary>
        /// Gets directories by parent document identifier.
        /// </summary>
        /// <param name="parentDocID">The parent document identifier.</param>
        /// <returns></returns>
        public IEnumerable<AldenoDirectory> GetDirectoriesByParentDocId(long parentDocID)
        {
            return folderAccessor.GetDirectoriesByParentDocId(parentDocID);
        }

        public IEnumerable<AldenoDoc> GetAllNodesByParentId(long parentDocID)
        {
            return folderAccessor.GetAllNodesByParentId(parentDocID);
        }

        /// <summary>
        /// Gets the files by folder document identifier.
        /// </summary>
        /// <param name="folderDocID">The folder document identifier.</param>
        /// <returns></returns>
        public List<AldenoDoc> GetFilesByFolderDocId(long folderDocID)
        {
            return folderAccessor.GetFilesByFolderDocId(folderDocID);
        }

        public AldenoDirectory SaveDirectory(AldenoDirectory directory)
        {
            return folderAccessor.SaveDirectory(directory);
        }

        /// <summary>
        /// An empty or null name returns null instead of creating an unnamed folder, so callers
        /// must check for null.
        /// </summary>
        public AldenoDirectory CreateByName(long parentId, string name, bool SaveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            return folderAccessor.CreateByName(parentId, name, SaveProfileFieldsInDrawer, parentProfileId, form);
        }

        /// <summary>
        /// Creates the folder with no profile: fields are not saved in the drawer, and there is no
        /// parent profile or form.
        /// </summary>
        public AldenoDirectory CreateByName(long parentId, string name)
        {
            return CreateByName(parentId, name, false, null, null);
        }
        /// <summary>
        /// Gets the by identifier.
        /// </summary>
        /// <param name="parentId">The parent identifier.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public AldenoDirectory GetById(long parentId, long id)
        {
            return folderAccessor.GetById(parentId, id);
        }

        public AldenoDirectory GetByAccountId(long accountId, long id)
        {
            return folderAccessor.GetByAccountId(accountId, id);
        }

        public AldenoDirectory GetByPath(long parentId, string path)
        {
            return folderAccessor.GetByPath(parentId, path);
        }

        public AldenoDirectory GetByName(long parentId, string name, bool recursive, bool create, string defaultName, bool saveProfileFieldsInFolder, long? parentProfileId, Form form)
        {
            return folderAccessor.GetByName(parentId, name, recursive, create, defaultName, saveProfileFieldsInFolder, parentProfileId, form);
        }

        /// <summary>
        /// Gets the directory for the provided path. If the path starts with an ID (currently supported: cabinet, drawer, folder)
        /// then it will be used as the top-level portion of the path
        /// </summary>
        /// <param name="path">The path value.</param>
        /// <param name="create">set this to true if the intent is to create it if it doesn't exist</param>
        /// <returns></returns>
        public AldenoDirectory GetByPath(string path, bool create, bool saveProfileFieldsInFolder, long? parentProfileId, Form form)
        {
            return folderAccessor.GetByPath(path, create, saveProfileFieldsInFolder, parentProfileId, form);
        }

        /// <summary>
        /// Same as the full overload, but no profile fields are saved and there is no parent
        /// profile or form.
        /// </summary>
        public AldenoDirectory GetByPath(string path, bool create)
        {
            return GetByPath(path, create, false, null, null);
        }

        public AldenoDirectory GetByFields(long parentId, IEnumerable<string> fieldValues, bool recursive, bool create, string defaultName, bool saveProfileFieldsInFolder, long? parentProfileId, Form form)
        {
            return folderAccessor.GetByFields(parentId, fieldValues, recursive, create, defaultName, saveProfileFieldsInFolder, parentProfileId, form);
        }

        public AldenoDoc GetByProfile(long parentId, Dictionary<long, string> profileValues, bool recursive, bool create, string defaultName, bool saveProfileFieldsInFolder, long? parentProfileId, Form form)
        {
            return folderAccessor.GetByProfile(parentId, profileValues, recursive, create, defaultName, saveProfileFieldsInFolder, parentProfileId, form);
        }

        public AldenoDoc GetByProfile(long parentId, Dictionary<long, string> profileValues, bool recursive)
        {
            return folderAccessor.GetByProfile(parentId, profileValues, recursive);
        }

        /// <summary>
        /// Gets the document's path relative to the specified parent (i.e. Drawer/Folder1/Folder1A/file123.aldeno)
        /// </summary>
        /// <param name="parentId">The parent identifier.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public string GetRelativePathById(long parentId, long id)
        {
            return folderAccessor.GetRelativePathById(parentId, id);
        }

        /// <summary>
        /// Gets the document's complete path in ALDENOTrack including the Cabinet and Drawer (i.e. MyCabinet/MyDrawer/Folder1/Folder1A/file123.aldeno)
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public string GetPathById(long id)
        {
            return folderAccessor.GetPathById(id);
        }

        /// <summary>
        /// Gets the ALDENO document by identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public AldenoDoc GetById(long id)
        {
            return folderAccessor.GetById(id);
        }       

    }
}
