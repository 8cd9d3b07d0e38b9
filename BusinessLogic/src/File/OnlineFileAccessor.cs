/*
 * Stores a file in the online service by finding or creating its object, attaching a profile, then
 * uploading the bytes. OnlineFileAccessor drives that sequence. OnlineFileNodeCreator resolves the
 * object by name and extension under the parent folder. OnlineNodeProfileUpdater attaches the
 * server profile matching the file's ProfileID. Both helpers get the client singleton from the
 * accessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BusinessLogic.Folder;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using gardeNix;
using gardeNix.Models;
using System.IO;

namespace BusinessLogic.File
{
    public class OnlineFileAccessor : FileAccessor
    {
        OnlineApiClient onlineApiClient => OnlineApiClient.GetInstance();

        public OnlineFileAccessor() : base()
        {
            folderAccessor = new OnlineFolderAccessor();
        }

        /// <summary>
        /// The online service has no dialog path; only the stream-based overload stores files.
        /// </summary>
        public override void StoreFileWithDialog(string file, weldeRel.Data.Profiling.AldenoProfile profile, string defaultPath = "")
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// The object id must exist before the profile and the upload can reference it. Null
        /// options count as both flags false: a new object is always created, and any existing
        /// object profile is kept.
        /// </summary>
        protected override AldenoFile StoreFileWithoutDialog(AldenoFile file, Stream fileData, StoreFileOptions storeFileOptions)
        {
            OnlineFileNodeCreator directoryCreator = new OnlineFileNodeCreator(onlineApiClient);
            AldenoObject onlineNode = directoryCreator.GetOrCreateAldenoObject(file, storeFileOptions?.StoreAsNewVersion ?? false);
            file.DocID = onlineNode.AldenoObjectId;

            OnlineNodeProfileUpdater profileUpdater = new OnlineNodeProfileUpdater(onlineApiClient);
            AldenoObjectProfile nodeProfile = profileUpdater.SetProfile(onlineNode, file, storeFileOptions?.UpdateProfile ?? false);
    
            // Null means no server profile matched, so the file keeps its ProfileID.
            if(nodeProfile!= null)
            {
                file.ProfileID = nodeProfile.AldenoProfile.AldenoProfileId;
            } 

            onlineApiClient.StoreFile(onlineNode.AldenoObjectId, fileData);

            return file;
        }
    }
    public class OnlineFileNodeCreator
    {
        private OnlineApiClient apiClient;

        public OnlineFileNodeCreator(OnlineApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        public AldenoObject GetFileByName(string name, long folderId)
        {
            IEnumerable<AldenoObject> childrens = apiClient.GetFilesByFolderId(folderId);

            // A null or empty folder listing gives null, as does no exact, case-sensitive name
            // match.
            if (childrens == null || childrens.Count() == 0) { return null; }

            return childrens
                .Where(item => item.Name == name)
                .FirstOrDefault();
        }


        public AldenoObject GetOrCreateAldenoObject(AldenoFile file, bool storeAsNewVersion)
        {
            AldenoObject onlineNode;
            // Splits at the last dot: "archive.tar.gz" gives name "archive.tar" and extension
            // "gz", ".env" gives an empty name and "env", and "notes." gives "notes" with an empty
            // extension.
            int dotIndex = file.DisplayName.LastIndexOf('.');
            string nameWithoutExtension = dotIndex < 0 ? file.DisplayName : file.DisplayName.Substring(0, dotIndex);
            string extension = dotIndex < 0 ? string.Empty : file.DisplayName.Substring(dotIndex + 1);

            if(storeAsNewVersion){
                // The stored name has no extension, so it is compared without one and the extension
                // is compared separately: "Report.v2.pdf" searches for "Report.v2" with "pdf".
                // A DisplayName with no '.' has an empty extension.
                onlineNode = apiClient.GetFilesByFolderId(file.ParentID)?
                    .FirstOrDefault(item => item.Name == nameWithoutExtension && (item.Extension ?? string.Empty) == extension);
                if(onlineNode != null)
                {
                    return onlineNode;
                }
            }

            // Without storeAsNewVersion, or with no match, a new object is created even beside one
            // of the same name.
            onlineNode = new AldenoObject
            {
                Name = nameWithoutExtension,
                Extension = extension,
                TypeEnum = AldenoObjectType.File,
                ParentAldenoObjectId = file.ParentID,
                CreatedByUser = apiClient.GetCurrentUser(),
            };

            onlineNode = apiClient.CreateAldenoObject(onlineNode);
            // Uses the ids the server returned, so the new object gets its parent folder's
            // permissions.
            apiClient.CopyParentPermissionsToChild(onlineNode.ParentAldenoObjectId, onlineNode.AldenoObjectId);
            return onlineNode;
        }
    }

    public class OnlineNodeProfileUpdater
    {
        private OnlineApiClient apiClient;

        public OnlineNodeProfileUpdater(OnlineApiClient apiClient)
        {
            this.apiClient = apiClient;
        }

        /// <summary>
        /// Returns null when no server profile has the file's ProfileID. An object that already has
        /// a profile keeps it unless updateProfile is set. Otherwise a new object profile is built
        /// from the profile's server items and created, and the server's result is returned.
        /// </summary>
        public AldenoObjectProfile SetProfile(AldenoObject aldenoObject, AldenoFile file, bool updateProfile)
        {
            var profile = apiClient.GetProfiles()
                .Where(p => p.AldenoProfileId == file.ProfileID)
                .FirstOrDefault();

            if (profile == null)
            {
                return null;
            }

            AldenoObjectProfile objectProfile = apiClient.GetAldenoObjectProfile(aldenoObject.AldenoObjectId);

            if (objectProfile != null
                && objectProfile.AldenoProfile != null
                && !updateProfile)
            {
                return objectProfile;
            }

            objectProfile = new AldenoObjectProfile
            {
                AldenoObjectId = aldenoObject.AldenoObjectId,
                AldenoProfile = profile,
            };

            var profileItems = apiClient.GetProfileItems(profile.AldenoProfileId);

            objectProfile.Items = new List<AldenoProfileItem>();

            // Each item takes the value of the first file attribute whose DisplayName equals its
            // Name; unmatched items keep their server value.
            foreach (var item in profileItems)
            {
                var attribute = file
                    .Profile
                    .Attributes
                    .Where(a => a.DisplayName == item.Name)
                    .FirstOrDefault();

                if (attribute != null)
                {
                    item.Value = attribute.Value;
                }

                objectProfile.Items.Add(item);
            }

            
            objectProfile =  apiClient.CreateAldenoObjectProfile(objectProfile);

            return objectProfile;
        }
    }
}
