/*
 * Provides storage-independent folder lookups on top of three abstract operations that derived
 * accessors supply: child listing, node fetch and directory save. Built on these, the methods here
 * find folders by exact path, by id, by substring of the name, by field values or by profile
 * values, and some can create a missing folder by name. Searches go one level at a time through
 * GetDirectoriesByParentDocId. The recursive ones return an unambiguous match at the current level
 * before descending depth-first. Path building runs the other way, climbing ParentID links from a
 * node and prepending names, with the cabinet name added at the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Data;
using BusinessLogic.Cabinet;
using BusinessLogic.Drawer;
using BusinessLogic.Helpers;
using BusinessLogic.Profile;
using DataAccess.EntityModel;

namespace BusinessLogic.Folder
{
    public abstract class FolderAccessor
    {
        /// <summary>
        /// Collaborators a derived class assigns: profiles are used to save profile fields and
        /// match profile values, drawers to resolve a path's leading segments, and cabinets to name
        /// the top of a built path.
        /// </summary>
        protected ProfileAccessor profileAccessor;
        protected CabinetAccessor cabinetAccessor;
        protected DrawerAccessor drawerAccessor;

        public abstract IEnumerable<AldenoDirectory> GetDirectoriesByParentDocId(long parentDocID);
        public abstract IEnumerable<AldenoDoc> GetAllNodesByParentId(long parentDocID);
        public abstract List<AldenoDoc> GetFilesByFolderDocId(long folderDocID);

        public abstract AldenoDirectory SaveDirectory(AldenoDirectory directory);
        public abstract AldenoDoc GetById(long id);
        /// <summary>
        /// An existing child with the same exact name is returned instead, so repeated calls do not
        /// duplicate folders; a null or empty name returns null.
        /// </summary>
        public AldenoDirectory CreateByName(long parentId, string name, bool SaveProfileFieldsInFolder, long? parentProfileId, Form form)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var directory = GetByFullName(parentId, name);

            if (directory != null)
            {
                return directory;
            }
            // The parent node is fetched only so its CabinetID can be copied onto the new folder.
            var parent = GetById(parentId);

            directory = new AldenoDirectory() { ParentID = parentId, DisplayName = name };

            directory.CabinetID = parent.CabinetID;
            if (SaveProfileFieldsInFolder)
            {
                AldenoDocHelper.SaveProfileFieldsInAldenoDoc(profileAccessor, parentProfileId, form, directory);
            }
            // The result is whatever the derived SaveDirectory returns, which can be null.
            return SaveDirectory(directory);
        }

        /// <summary>
        /// Exact, case-sensitive name match among the direct children; if names repeat, the first
        /// match wins.
        /// </summary>
        protected AldenoDirectory GetByFullName(long parentId, string name)
        {
            var directories = GetDirectoriesByParentDocId(parentId).ToList();
            if (directories == null)
                return null;

            return directories.Where(item => item.DisplayName == name).FirstOrDefault();
        }

        /// <summary>
        /// Depth-first search for a folder id below parentId: all direct children are checked
        /// first, then each child's subtree in listing order. Each visited folder costs one child
        /// listing unless the derived class caches it.
        /// </summary>
        public AldenoDirectory GetById(long parentId, long id)
        {
            var directories = GetDirectoriesByParentDocId(parentId).ToList();
            if (directories != null)
            {
                var directory = directories.Where(item => item.DocID == id).FirstOrDefault();
                if (directory != null)
                {
                    return directory;
                }
                else
                {
                    foreach (var item in directories)
                    {
                        var found = GetById(item.DocID, id);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetById(parentId, id), but starting from the account id as parent; deeper
        /// levels go through GetById.
        /// </summary>
        public AldenoDirectory GetByAccountId(long accountId, long id)
        {
            var directories = GetDirectoriesByParentDocId(accountId).ToList();
            if (directories != null)
            {
                var directory = directories.Where(item => item.DocID == id).FirstOrDefault();
                if (directory != null)
                {
                    return directory;
                }
                else
                {
                    foreach (var item in directories)
                    {
                        var found = GetById(item.DocID, id);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Follows an exact-name path below parentId without creating anything; any missing segment
        /// returns null, for example path X/Y when X has no child Y.
        /// </summary>
        public AldenoDirectory GetByPath(long parentId, string path)
        {

            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string[] parts = path.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }
            AldenoDirectory directory = null;

            foreach (var part in parts)
            {
                var items = GetDirectoriesByParentDocId(parentId).ToList();
                if (items == null)
                {
                    return null;
                }
                directory = items.Where(item => item.DisplayName == part).FirstOrDefault();
                if (directory == null)
                {
                    return null;
                }
                parentId = directory.DocID;
            }
            return directory;
        }

        /// <summary>
        /// Matches children by substring of the display name. A single match is returned, while two
        /// or more return null at once, with no recursion or creation; for example, "Inv" matches
        /// both Invoices and Inventory. With no match, the subtree search runs and then defaultName
        /// may be created.
        /// </summary>
        public AldenoDirectory GetByName(long parentId, string name, bool recursive, bool create, string defaultName, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {

            var directories = GetDirectoriesByParentDocId(parentId).ToList();
            if (directories != null)
            {
                var directory = directories.Where(item => item.DisplayName.Contains(name)).ToList();

                if (directory != null)
                {
                    if (directory.Count > 1)
                    {
                        return null;
                    }
                    else if (directory.Count == 1)
                    {
                        return directory.First();
                    }
                }
                // The recursive search does not create, so every subtree is tried before
                // defaultName is created at this level.
                if (recursive)
                {
                    foreach (var item in directories)
                    {
                        var found = GetByName(item.DocID, name, recursive, false, defaultName, saveProfileFieldsInDrawer, parentProfileId, form);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            if (!create)
            {
                return null;
            }
            // The new folder is made under the original parent.
            return CreateByName(parentId, defaultName, saveProfileFieldsInDrawer, parentProfileId, form);
        }

        /// <summary>
        /// In the default layout the first two segments name the drawer, and each later segment is
        /// a folder found by exact name or created when create is true.
        /// </summary>
        public virtual AldenoDirectory GetByPath(string path, bool create, bool saveProfileFieldsInFolder, long? parentProfileId, Form form)
        {
            if (path == null)
            {
                return null;
            }
            string[] parts = path.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                return null;
            }
            var drawerPath = System.IO.Path.Combine(parts[0], parts[1]);
            var drawer = drawerAccessor.GetByPath(drawerPath, create);

            if (drawer == null)
            {
                return null;
            }
            AldenoDirectory directory = null;
            var id = drawer.DocID;
            // A path of exactly two segments skips the loop and returns null rather than the
            // drawer.
            for (int i = 2; i < parts.Length; i++)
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
                id = directory.DocID;
            }
            return directory;
        }

        /// <summary>
        /// The search runs first without creating; only when nothing unambiguous is found and
        /// create is true is a folder named defaultName created under parentId.
        /// </summary>
        public AldenoDirectory GetByFields(long parentId, IEnumerable<string> fieldValues, bool recursive, bool create, string defaultName, bool saveProfileFieldsInFolder, long? parentProfileId, Form form)
        {
            var directory = GetByFields(parentId, fieldValues, recursive);
            if (directory != null)
            {
                return directory;
            }
            else if (!create)
            {
                return null;
            }
            return CreateByName(parentId, defaultName, saveProfileFieldsInFolder, parentProfileId, form);
        }

        /// <summary>
        /// Each field value narrows the candidates, so a child's name must contain all of them;
        /// values North and Q1 keep "North Q1 Sales" but drop "North Q2". With no values every
        /// child stays, so a match is returned only when there is a single child. Ambiguity returns
        /// null without descending, and recursion enters only children flagged HasChildren.
        /// </summary>
        protected AldenoDirectory GetByFields(long parentId, IEnumerable<string> fieldValues, bool recursive)
        {

            var directories = GetDirectoriesByParentDocId(parentId);
            List<AldenoDirectory> foundedItems = new List<AldenoDirectory>();


            if (directories != null)
            {
                foundedItems.AddRange(directories);
                foreach (var fieldValue in fieldValues)
                {
                    foundedItems = foundedItems.Where(item => item.DisplayName.Contains(fieldValue)).ToList();
                }


                if (foundedItems != null)
                {
                    if (foundedItems.Count() > 1)
                    {
                        return null;
                    }
                    else if (foundedItems.Count() == 1)
                    {
                        return foundedItems.First();
                    }
                }

                if (recursive)
                {
                    foreach (var item in directories.Where(i => i.HasChildren == true))
                    {
                        var found = GetByFields(item.DocID, fieldValues, recursive);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// When nothing unambiguous matches and create is true, a folder named defaultName is made
        /// under parentId and returned as an AldenoDoc.
        /// </summary>
        public AldenoDoc GetByProfile(long parentId, Dictionary<long, string> profileValues, bool recursive, bool create, string defaultName, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {

            var doc = GetByProfile(parentId, profileValues, recursive);
            if (doc != null)
            {
                return doc;
            }
            if (!create)
            {
                return null;
            }
            return CreateByName(parentId, defaultName, saveProfileFieldsInDrawer, parentProfileId, form);
        }
        public AldenoDoc GetByProfile(long parentId, Dictionary<long, string> profileValues, bool recursive)
        {

            var directories = GetDirectoriesByParentDocId(parentId);
            List<AldenoDirectory> foundedDocs = new List<AldenoDirectory>();
            if (directories != null)
            {
                var docIds = directories.Select(i => i.DocID).ToList();
                // Profiles for all children at this level are loaded in one batch call and then
                // matched to each child by DocID; entries whose ProfileID is -1 are ignored.
                var profiles = profileAccessor.GetDocProfileBatch(docIds);
                foreach (var directory in directories)
                {
                    var documentProfileItem = profiles.FirstOrDefault(i => i.DocID == directory.DocID && (i.ProfileID != -1));


                    if (documentProfileItem != null)
                    {
                        var isFound = profileAccessor.CheckDocProfileValues(documentProfileItem, profileValues);
                        if (isFound)
                        {
                            foundedDocs.Add(directory);
                        }
                    }
                }

                if (foundedDocs != null)
                {
                    // Exactly one match is returned; several matches return null without searching
                    // deeper.
                    if (foundedDocs.Count == 1)
                    {
                        return foundedDocs[0];
                    }
                    else if (foundedDocs.Count > 1)
                    {
                        return null;
                    }
                }

                if (recursive)
                {
                    foreach (var item in directories.Where(i => i.HasChildren == true))
                    {
                        var found = GetByProfile(item.DocID, profileValues, recursive);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Climbs from id through ParentID links, prepending each node's name, until it reaches
        /// parentId or -1; a node whose ParentID is -1 also gets its cabinet name prepended. For
        /// folder F under drawer D (ParentID -1) in cabinet C, the path grows from F to D/F to
        /// C/D/F, and the call for -1 returns it.
        /// </summary>
        protected string GetRelativePathById(long parentId, long id, string previousPath)
        {
            if (parentId == id || id == -1)
            {
                return previousPath;
            }
            var parent = GetById(id);
            previousPath = System.IO.Path.Combine(parent.DisplayName, previousPath);
            if (parent.ParentID == -1)
            {
                previousPath = System.IO.Path.Combine(cabinetAccessor.GetById(parent.CabinetID).Name, previousPath);
            }
            return GetRelativePathById(parentId, parent.ParentID, previousPath);
        }
        public string GetRelativePathById(long parentId, long id)
        {
            // Starts from an empty path; Path.Combine with an empty second part returns the first
            // part unchanged.
            return GetRelativePathById(parentId, id, String.Empty);
        }

        public string GetPathById(long id)
        {
            // A stop id of -1 lets the climb run to the top, so the path starts with the cabinet
            // name.
            return GetRelativePathById(-1, id);
        }
    }
}
