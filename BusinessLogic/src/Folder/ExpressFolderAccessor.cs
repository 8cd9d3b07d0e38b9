/*
 * Implements folder access against the Express API. Child folders and files are fetched by parent
 * id, filtered by node type and converted into Aldeno document objects. New folders are created as
 * nodes, optionally with a node profile whose item values are copied from the directory's profile
 * attributes. While caching is switched on, child-folder lists are kept in a per-instance
 * dictionary keyed by parent id: lookups fill it on a miss and SaveDirectory appends to it. Path
 * resolution treats the first three path segments as the drawer, then walks or creates folders
 * below it through the base class's CreateByName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Data;
using ExpressApiClient;
using ExpressApiClient.Models;
using BusinessLogic.Cabinet;
using BusinessLogic.Converters;
using BusinessLogic.Drawer;
using BusinessLogic.Profile;
using DataAccess.EntityModel;

namespace BusinessLogic.Folder
{
    public class ExpressFolderAccessor : FolderAccessor
    {
        ExpressCabinetAccessor expressCabinetAccessor;

        /// <summary>
        /// Off by default, so GetDirectoriesByParentDocId calls the API every time until
        /// SetShouldCache(true) is called.
        /// </summary>
        bool ShouldCache { get; set; }
        public void SetShouldCache(bool shouldCache)
        {
            ShouldCache = shouldCache;
            // Turning caching off drops every cached list, so switching it back on later starts
            // with an empty cache.
            if (!ShouldCache)
            {
                CachedChildDirectoriesByParentId.Clear();
            }
        }

        /// <summary>
        /// Maps a parent id to its child folders as last fetched, plus any folders SaveDirectory
        /// appended; the stored list is the same instance handed back to callers.
        /// </summary>
        Dictionary<long, List<AldenoDirectory>> CachedChildDirectoriesByParentId { get; set; } = new Dictionary<long, List<AldenoDirectory>>();

        public ExpressFolderAccessor()
        {
            expressCabinetAccessor = new ExpressCabinetAccessor();
            profileAccessor = new ExpressProfileAccessor();
            drawerAccessor = new ExpressDrawerAccessor();
        }

        /// <summary>
        /// Resolved through GetInstance on every access rather than kept in a field.
        /// </summary>
        ExpressApiClient.ExpressApiClient apiClient
        {
            get { return ExpressApiClient.ExpressApiClient.GetInstance(); }
        }

        public override IEnumerable<AldenoDirectory> GetDirectoriesByParentDocId(long parentDocID)
        {
            // Ids of zero or below yield null rather than an empty list, so callers must
            // null-check.
            if (parentDocID <= 0)
            {
                return null;
            }

            // A cache hit returns the stored list without contacting the API.
            if (ShouldCache && CachedChildDirectoriesByParentId.ContainsKey(parentDocID))
            {
                return CachedChildDirectoriesByParentId[parentDocID];
            }

            // GetChildrens returns children of every kind and only Folder nodes are kept; ToList
            // runs the query at once so the result can be cached.
            var results = apiClient.GetChildrens(parentDocID)
                .Where(item => item.systemType == ExpressNodeType.Folder)
                .Select(o => ExpressObjectConverter.AldenoObjectToAldenoDirectory(o))
                .ToList();

            // On a miss the fetched list is stored only while caching is on.
            if (ShouldCache)
            {
                AddToCache(parentDocID, results);
            }

            return results;
        }

        public override List<AldenoDoc> GetFilesByFolderDocId(long folderDocID)
        {
            if (folderDocID <= 0)
            {
                return null;
            }
            // Same child call as for folders, but only File nodes are kept; ids of zero or below
            // return null.
            return apiClient.GetChildrens(folderDocID)
                .Where(item => item.systemType == ExpressNodeType.File)
                .Select(o => ExpressObjectConverter.AldenoObjectToAldenoFile(o)).ToList<AldenoDoc>();
        }

        public override AldenoDirectory SaveDirectory(AldenoDirectory directory)
        {
            ExpressNode newFolder = null;

            // The node carries the directory's current DocID and ParentID as strings, and the node
            // returned by the server supplies the real id below.
            var nodeToSave = new ExpressNode
            {
                id = directory.DocID.ToString(),
                name = directory.DisplayName,
                parentID = directory.ParentID.ToString(),
                systemType = ExpressNodeType.Folder
            };

            nodeToSave.createdBy = apiClient.UserName;
            newFolder = apiClient.CreateNode(nodeToSave);

            //after create node
            if (newFolder != null && ShouldCache && CachedChildDirectoriesByParentId.ContainsKey(directory.ParentID))
            {
                // The folder is appended only when its parent's list is already cached, so an
                // uncached parent is simply fetched fresh later. The cached entry is this same
                // object, so the DocID set below also shows through the cache.
                AddToCache(directory);
            }
            // A null node means the server did not create it, and null is returned.
            if (newFolder == null)
            {
                return null;
            }
            // The server's string id replaces the directory's DocID; for example, a returned id
            // "42" gives DocID 42.
            directory.DocID = Convert.ToInt64(newFolder.id);

            // A ProfileID of -1 means no profile, so the directory is returned without creating a
            // node profile.
            if (directory.ProfileID == -1)
                return directory;

            // The profile definition is read for the current account, and its items become the
            // node profile's items.
            var profile = apiClient.GetProfileById(directory.ProfileID, apiClient.CurrentAccount.accountID);
            var newNodeProfile = new ExpressNodeProfile();
            newNodeProfile.nodeID = (int)directory.DocID;
            newNodeProfile.profileID = profile.id;
            newNodeProfile.profileName = profile.name;

            newNodeProfile.profileItems = new List<ExpressProfileItem>();
            foreach (var item in profile.profileItems)
            {
                // Items are matched to the directory's profile attributes by display name; an item
                // with no matching attribute keeps the value it was fetched with.
                var attr = directory.Profile.Attributes.Where(a => a.DisplayName == item.name).FirstOrDefault();
                if (attr != null)
                    item.value = attr.Value;

                newNodeProfile.profileItems.Add(item);
            }
            newNodeProfile = apiClient.CreateNodeProfile(newNodeProfile);

            return directory;
        }

        public override AldenoDoc GetById(long id)
        {
            var result = apiClient.GetNode(id);
            // The node type picks the converter, and any type other than Drawer, Folder or File
            // falls through to the file conversion.
            switch (result.systemType)
            {
                case ExpressNodeType.Drawer:
                    return ExpressObjectConverter.AldenoObjectToAldenoDrawer(result);
                case ExpressNodeType.Folder:
                    return ExpressObjectConverter.AldenoObjectToAldenoDirectory(result);
                case ExpressNodeType.File:
                    return ExpressObjectConverter.AldenoObjectToAldenoFile(result);
            }
            return ExpressObjectConverter.AldenoObjectToAldenoFile(result);
        }

        public override AldenoDirectory GetByPath(string path, bool create, bool saveProfileFieldsInFolder, long? parentProfileId, Form form)
        {
            if (path == null)
            {
                return null;
            }
            // Empty segments are dropped, so leading, trailing or doubled separators do not shift
            // the indexes. For example, segments A, B, C, D, E give drawer path A/B/C and then
            // folders D and E.
            string[] parts = path.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3)
            {
                return null;
            }
            var drawerPath = System.IO.Path.Combine(parts[0], parts[1], parts[2]);
            // The create flag is passed on, so the drawer itself may be created too.
            var drawer = drawerAccessor.GetByPath(drawerPath, create);

            if (drawer == null)
            {
                return null;
            }
            AldenoDirectory directory = null;
            var id = drawer.DocID;
            // Each segment is matched by exact name among the current folder's children and the
            // first match is followed; otherwise the folder is created when allowed, and the walk
            // continues from the new id.
            for (int i = 3; i < parts.Length; i++)
            {
                var items = GetDirectoriesByParentDocId(id);
                if (items != null)
                {
                    directory = items.Where(item => item.DisplayName == parts[i]).FirstOrDefault();
                    if (directory != null)
                    {
                        id = directory.DocID;
                        continue;
                    }
                }

                if (!create)
                {
                    return null;
                }

                directory = CreateByName(id, parts[i], saveProfileFieldsInFolder, parentProfileId, form);
                if (directory == null)
                {
                    return null;
                }
                id = directory.DocID;
            }
            // With exactly three segments the loop never runs and null is returned, not the
            // drawer.
            return directory;
        }

        public override IEnumerable<AldenoDoc> GetAllNodesByParentId(long parentDocID)
        {
            if (parentDocID <= 0)
            {
                return null;
            }

            // Children of every type are kept and null converter results are dropped; the Select
            // and Where run lazily when the caller enumerates.
            return apiClient.GetChildrens(parentDocID)
                .Select(o => ExpressObjectConverter.AldenoObjectToAldenoDoc(o))
                .Where(o => o != null);
        }

        /// <summary>
        /// Appends to an existing entry, replacing a null list first, or otherwise stores the given
        /// list itself as a new entry.
        /// </summary>
        void AddToCache(long parentID, List<AldenoDirectory> directories)
        {
            if (CachedChildDirectoriesByParentId.ContainsKey(parentID))
            {
                if (CachedChildDirectoriesByParentId[parentID] == null)
                {
                    CachedChildDirectoriesByParentId[parentID] = new List<AldenoDirectory>();
                }

                CachedChildDirectoriesByParentId[parentID].AddRange(directories);
            }
            else
            {
                CachedChildDirectoriesByParentId.Add(parentID, directories);
            }
        }

        void AddToCache(AldenoDirectory directory)
        {
            AddToCache(directory.ParentID, new List<AldenoDirectory> { directory });
        }
    }
}
