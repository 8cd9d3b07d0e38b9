/*
 * Stores files through the Express API client in three steps: find or create a file node,
 * optionally create or update its profile, then upload the bytes. `ExpressFileAccessor` sets the
 * size and gets a node from `ExpressFileNodeCreator`. It copies the node id into `DocID` before
 * the profile step and the upload, because both address the node by that id.
 * `ExpressNodeProfileUpdater` fills profile items from the file's attribute values. The shared
 * `FileAccessor` base picks a free name such as "a(1).pdf" unless a new version is being stored.
 * It then builds the `AldenoFile` from the target folder and opens the local file for the backend
 * store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using BusinessLogic.Cabinet;
using BusinessLogic.Converters;
using BusinessLogic.Drawer;
using BusinessLogic.Folder;
using BusinessLogic.Profile;
using weldeRel.Data.Profiling;

using weldeRel.Data;
using weldeRel.Commands;
using weldeRel.Classes;
using ExpressApiClient;
using ExpressApiClient.Models;

namespace BusinessLogic.File
{
    public class ExpressFileAccessor : FileAccessor
    {
        /// <summary>
        /// Calls `GetInstance` on every access instead of keeping a reference.
        /// </summary>
        private ExpressApiClient.ExpressApiClient apiClient
        {
            get { return ExpressApiClient.ExpressApiClient.GetInstance(); }
        }

        public ExpressFileAccessor()
        {
            // Gives the base class the Express folder listing it uses when choosing a free file
            // name.
            folderAccessor = new ExpressFolderAccessor();
        }

        public override void StoreFileWithDialog(string file, AldenoProfile profile, string defaultPath = "")
        {
            // Only the dialog-free store works in this mode.
            throw new NotSupportedException();
        }

        protected override AldenoFile StoreFileWithoutDialog(AldenoFile file, Stream fileData, StoreFileOptions storeFileOptions)
        {
            // The size must be set before node creation, because `CreateFile` copies `SizeInBytes`
            // into both the node and its file info.
            file.SizeInBytes = fileData.Length;

            ExpressFileNodeCreator fileCreator = new ExpressFileNodeCreator(apiClient);
            // Null options count as "not a new version", so a new node is created.
            ExpressApiClient.Models.ExpressNode fileNode = fileCreator.GetOrCreateFile(file, storeFileOptions != null ? storeFileOptions.StoreAsNewVersion : false);
            // Overwrites `DocID` with the node's id so that the profile step and the upload target
            // this node.
            file.DocID = Convert.ToInt64(fileNode.id);

            // The profile step runs only for a positive `ProfileID`.
            if (file.ProfileID > 0)
            {
                ExpressNodeProfileUpdater fileProfileCreator = new ExpressNodeProfileUpdater(apiClient);
                ExpressNodeProfile fileProfileNode = fileProfileCreator.CreateOrUpdateDocProfile(file, storeFileOptions != null ? storeFileOptions.UpdateProfile : false);
                // A returned profile with no `profileID` leaves -1 on the file.
                file.ProfileID = fileProfileNode.profileID.HasValue ? fileProfileNode.profileID.Value : -1;
            }
            apiClient.StoreFile((int)file.DocID, fileData);
            // Returns the same object it was given, now carrying the node's `DocID` and possibly a
            // new `ProfileID`.
            return file;
        }
    }

    /// <summary>
    /// Builds node profiles from an account profile definition, taking item values from the
    /// `AldenoFile`'s profile attributes matched by name.
    /// </summary>
    public class ExpressNodeProfileUpdater
    {
        private ExpressApiClient.ExpressApiClient apiClient;

        public ExpressNodeProfileUpdater(ExpressApiClient.ExpressApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        /// <summary>
        /// Only items marked `include` are sent. Each item takes the value of the attribute whose
        /// `DisplayName` equals the item name, and an unmatched item keeps the definition's value.
        /// The items are the definition's own objects, so their values change in place.
        /// </summary>
        public ExpressNodeProfile CreateDocProfile(AldenoFile file, ExpressProfile profile)
        {
            ExpressApiClient.Models.ExpressNodeProfile fileProfile = new ExpressNodeProfile
            {
                nodeID = (int)file.DocID,
                profileID = profile.id,
                profileName = profile.name,
            };

            fileProfile.profileItems = new List<ExpressProfileItem>();
            foreach (ExpressProfileItem item in profile.profileItems.Where(item => item.include))
            {
                weldeRel.Data.Profiling.AldenoAttribute a = file.Profile.Attributes.Where(attr => attr.DisplayName == item.name).FirstOrDefault();

                if (a != null)
                {
                    item.value = a.Value;
                }

                fileProfile.profileItems.Add(item);
            }

            // The server's returned profile replaces the local payload.
            fileProfile = apiClient.CreateNodeProfile(fileProfile);
            return fileProfile;
        }

        /// <summary>
        /// Rebuilds a node profile against the definition, reusing the items the node already has
        /// so their other fields are kept.
        /// </summary>
        public ExpressNodeProfile UpdateDocProfile(AldenoFile file, ExpressNodeProfile docProfile, ExpressProfile profile)
        {
            ExpressNodeProfile currentNodeProfile = apiClient.GetNodeProfile((int)file.DocID);
            docProfile.profileID = profile.id;
            docProfile.profileName = profile.name;
            // Takes the server's current items if any, otherwise the passed profile's items.
            // `ToList` copies them, so the `Clear` below cannot empty the list it matches against.
            List<ExpressProfileItem> initialDocProfileItems = currentNodeProfile != null ? currentNodeProfile.profileItems.ToList() : docProfile.profileItems.ToList();
            docProfile.profileItems.Clear();

            // The result holds only included definition items, in definition order. For example,
            // with definition [Name, Date] and existing [Name, Old], Name is reused with the
            // attribute value. Date is added straight from the definition, without an attribute
            // value, and Old is dropped.
            foreach (ExpressProfileItem item in profile.profileItems.Where(i => i.include))
            {
                weldeRel.Data.Profiling.AldenoAttribute a = file.Profile.Attributes.Where(attr => attr.DisplayName == item.name).FirstOrDefault();
                ExpressProfileItem docItem = initialDocProfileItems.FirstOrDefault(existingItem => existingItem.name == item.name);

                if (docItem == null)
                {
                    docProfile.profileItems.Add(item);
                }
                else
                {
                    docItem.include = item.include;
                    if (a != null)
                    {
                        docItem.value = a.Value;
                    }
                    docProfile.profileItems.Add(docItem);
                }
            }

            // Updates are also sent through `CreateNodeProfile`.
            docProfile = apiClient.CreateNodeProfile(docProfile);
            return docProfile;
        }

        public ExpressNodeProfile CreateOrUpdateDocProfile(AldenoFile file, bool needUpdateProfile)
        {
            // The definition is looked up by the file's `ProfileID` within the current account.
            ExpressApiClient.Models.ExpressProfile profile = apiClient.GetProfileById(file.ProfileID, apiClient.CurrentAccount.accountID);
            ExpressNodeProfile fileProfile = apiClient.GetNodeProfile((int)file.DocID);

            // A node with no profile returned by GetNodeProfile is treated as having none.
            if (fileProfile == null || fileProfile.profileID.HasValue == false || fileProfile.profileID.Value <= 0)
            {
                fileProfile = CreateDocProfile(file, profile);
            }
            else if (needUpdateProfile == true ||
                (fileProfile != null && fileProfile.profileItems?.Count == 0 && fileProfile?.profileName.ToLower() == "no profile"))
            {
                fileProfile = UpdateDocProfile(file, fileProfile, profile);
            }

            return fileProfile;
        }
    }

    /// <summary>
    /// Finds an existing file node by name or creates a new one that inherits settings from its
    /// parent folder node.
    /// </summary>
    public class ExpressFileNodeCreator
    {
        private ExpressApiClient.ExpressApiClient apiClient;

        public ExpressFileNodeCreator(ExpressApiClient.ExpressApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        /// <summary>
        /// A non-positive folder id returns null without calling the API. Only `File` nodes count,
        /// and the first exact name match is returned.
        /// </summary>
        public ExpressNode GetFileByName(string name, long folderId)
        {
            if (folderId <= 0)
            {
                return null;
            }

            IEnumerable<ExpressApiClient.Models.ExpressNode> children = apiClient.GetChildrens(folderId).Where(item => item.systemType == ExpressNodeType.File);

            if (children == null || children.Count() == 0)
            {
                return null;
            }

            return children.Where(item => item.name == name).FirstOrDefault();
        }

        public ExpressNode CreateFile(AldenoFile file)
        {
            // The parent node supplies the account, sharing, template, link, permission and
            // workspace values copied onto the new node.
            ExpressApiClient.Models.ExpressNode parentNode = this.apiClient.GetNode(file.ParentID);
            // One local timestamp is used for the node's created and modified times and for the
            // file info.
            DateTime curTime = DateTime.Now;
            ExpressFileInfo fileInfo = new ExpressFileInfo
            {
                checkedOutByRoleID = null,
                fileExtension = Path.GetExtension(file.DisplayName).TrimStart('.'),
                createdOn = curTime,
                sizeInBytes = file.SizeInBytes,
                uploadSuccessful = true,
                uploadIdentifier = ""
            };

            ExpressApiClient.Models.ExpressNode newNode = new ExpressApiClient.Models.ExpressNode
            {
                accountID = parentNode.accountID,
                allowDrawerDrop = false,
                allowFileDrop = false,
                allowFolderDrop = false,
                canShare = parentNode.canShare,
                createdBy = parentNode.createdBy,
                createdOn = curTime,
                hasChildren = false,
                isTemplate = parentNode.isTemplate,
                modifiedOn = curTime,
                name = file.DisplayName,
                parentID = file.ParentID.ToString(),
                nodeLink = parentNode.nodeLink,
                permission = parentNode.permission,
                size = file.SizeInBytes,
                systemType = ExpressNodeType.File,
                workspaceID = parentNode.workspaceID,
                fileInfo = fileInfo,
            };

            // Returns the node the server created; its `id` becomes the file's `DocID`.
            return apiClient.CreateNode(newNode);
        }

        /// <summary>
        /// Reuses a same-named node only when storing as a new version and one exists; in every
        /// other case it creates a node.
        /// </summary>
        public ExpressNode GetOrCreateFile(AldenoFile file, bool storeAsNewVersion)
        {
            if (storeAsNewVersion == true)
            {
                ExpressNode fileNode = this.GetFileByName(file.DisplayName, file.ParentID);

                if (fileNode != null)
                {
                    return fileNode;
                }
            }

            return CreateFile(file);
        }
    }

    /// <summary>
    /// Shared store logic: picks the target name, builds the AldenoFile and opens the local file, then
    /// passes it to the backend-specific store.
    /// </summary>
    public abstract class FileAccessor
    {
        /// <summary>
        /// Set by each backend's constructor and used to list a folder's files when choosing a
        /// name.
        /// </summary>
        protected FolderAccessor folderAccessor;
        
        public abstract void StoreFileWithDialog(string file, AldenoProfile profile, string defaultPath = "");
        protected abstract AldenoFile StoreFileWithoutDialog(AldenoFile file, Stream fileData, StoreFileOptions storeFileOptions);
        /// <summary>
        /// Lists folder `doc.DocID` and returns the original name when the listing is null or holds
        /// no such name. Otherwise it tries numbered names until one is free. For example, if
        /// "a.pdf" and "a(1).pdf" both exist, it returns "a(2).pdf".
        /// </summary>
        protected string GetNotExistingFileName(FileInfo fi, AldenoDoc doc)
        {
            string formatName = "{0}({1})";

            List<AldenoDoc> folderFiles = folderAccessor.GetFilesByFolderDocId(doc.DocID);

            if (folderFiles == null)
            {
                return fi.Name;
            }

            AldenoDoc sameItem = folderFiles.Where(item => item.DisplayName == fi.Name).FirstOrDefault();

            if (sameItem == null)
            {
                return fi.Name;
            }

            int index = 1;
            string displayName = Path.GetFileNameWithoutExtension(fi.Name);
            string newFilename = fi.Name; 

            do
            {
                string ExistingFileName = String.Format(formatName, displayName, index);
                newFilename = String.Format("{0}{1}", ExistingFileName, fi.Extension);
                sameItem = folderFiles.Where(item => item.DisplayName == newFilename).FirstOrDefault();
                index++;
            } while (sameItem != null);

            return newFilename;
        }
        /// <summary>
        /// Public entry point that returns false for an empty name or a null backend result;
        /// exceptions from the backend propagate.
        /// </summary>
        public bool StoreFileWithoutDialog(string file, AldenoProfile profile, AldenoDoc doc, StoreFileOptions storeFileOptions)
        {
            bool isSucceeded = false;

            AldenoFile fileObject = new AldenoFile();

            FileInfo fi = new FileInfo(file);

            string filename = fi.Name;

            // Renames only when not storing a new version; a new version keeps the original name
            // so the backend can find the existing file.
            if (storeFileOptions == null || storeFileOptions.StoreAsNewVersion == false)
            {
                filename = GetNotExistingFileName(fi, doc);
            }

            // `FileInfo.Name` is empty for a path ending in a directory separator, so such input
            // stops here.
            if (String.IsNullOrEmpty(filename))
            {
                return false;
            }

            fileObject.DisplayName = filename;
            fileObject.CabinetID = doc.CabinetID;
            fileObject.ParentID = doc.DocID;
            // Without a profile, `ProfileID` and `Profile` keep their defaults.
            if (profile != null)
            {
                fileObject.ProfileID = profile.ProfileID;
                fileObject.Profile = profile;
            }
           
            fileObject.LocalPath = file;

            // The stream stays open only while the backend store runs and is disposed as soon as
            // it returns.
            using (Stream fileData = System.IO.File.OpenRead(file))
            {
                fileObject = StoreFileWithoutDialog(fileObject, fileData, storeFileOptions);
                isSucceeded = fileObject != null;
            }

            return isSucceeded;
        }
    }
}
