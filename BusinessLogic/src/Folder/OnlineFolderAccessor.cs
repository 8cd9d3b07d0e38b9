/*
 * Performs folder operations through the peldeZo API client singleton and converts `AldenoObject`
 * results into directories, files or drawers. The constructor sets up the base class's online
 * cabinet, profile and drawer accessors. `SaveDirectory` creates a folder object and copies
 * permissions onto it. It then takes the service-assigned id, and attaches a profile only when the
 * directory's `ProfileID` matches a profile from the service. The profile's items are filled from
 * the directory's attributes, matched by name.
 */
using System.Collections.Generic;
using System.Linq;
using BusinessLogic.Cabinet;
using BusinessLogic.Converters;
using BusinessLogic.Drawer;
using BusinessLogic.Profile;
using weldeRel.Classes;
using weldeRel.Data;
using gardeNix;
using gardeNix.Models;
using ZonalOcrLogger;

namespace BusinessLogic.Folder
{
    /// <summary>
    /// Folder access through the peldeZo, with the online cabinet, profile and drawer
    /// accessors set up for the base class.
    /// </summary>
    public class OnlineFolderAccessor : FolderAccessor
    {
        /// <summary>
        /// Calls `GetInstance` on every access.
        /// </summary>
        private OnlineApiClient onlineApiClient
        {
            get { return OnlineApiClient.GetInstance(); }
        }

        public OnlineFolderAccessor()
        {
            // Fills the base class fields with the online variants.
            cabinetAccessor = new OnlineCabinetAccessor();
            profileAccessor = new OnlineProfileAccessor();
            drawerAccessor = new OnlineDrawerAccessor();
        }

        public override IEnumerable<AldenoDirectory> GetDirectoriesByParentDocId(long parentDocID)
        {
            // The API call happens immediately, but `Select` converts each folder only when the
            // result is enumerated.
            return onlineApiClient.GetFoldersByParentId(parentDocID).Select(o => AldenoObjectConverter.AldenoObjectToAldenoDirectory(o));
        }

        public override List<AldenoDoc> GetFilesByFolderDocId(long folderDocID)
        {
            // `ToList` runs every conversion now, so the caller gets a filled list.
            return onlineApiClient.GetFilesByFolderId(folderDocID)
                .Select(o => AldenoObjectConverter.AldenoObjectToAldenoFile(o, false)).ToList<AldenoDoc>();
        }

        public override AldenoDirectory SaveDirectory(AldenoDirectory directory)
        {

            AldenoObject aldenoObject = null;
            // The new object uses the directory's current `DocID`, name and parent, with an empty
            // extension and the `Folder` type.
            AldenoObject directoryObj = new AldenoObject()
            {
                AldenoObjectId = directory.DocID,
                Name = directory.DisplayName,
                ParentAldenoObjectId = directory.ParentID,
                Extension = "",
                TypeEnum = AldenoObjectType.Folder
            };

            directoryObj.CreatedByUser = onlineApiClient.GetCurrentUser();
            aldenoObject = onlineApiClient.CreateAldenoObject(directoryObj);

            if (aldenoObject != null)
            {
                // Permissions are copied from the directory's `CabinetID`, not its `ParentID`.
                onlineApiClient.CopyParentPermissionsToChild(directory.CabinetID, aldenoObject.AldenoObjectId);
            }

            // Replaces `DocID` with the service-assigned id, which the profile below is attached
            // to.
            directory.DocID = aldenoObject.AldenoObjectId;

            // Searches all profiles for the directory's `ProfileID`; with no match the directory
            // is returned without a profile.
            AldenoProfile profile = onlineApiClient.GetProfiles().Where(p => p.AldenoProfileId == directory.ProfileID).FirstOrDefault();

            if (profile == null)
                return directory;

            AldenoObjectProfile fileProfile = new AldenoObjectProfile
            {
                AldenoObjectId = directory.DocID,
                AldenoProfile = profile,
            };

            IEnumerable<AldenoProfileItem> profileItems = onlineApiClient.GetProfileItems(profile.AldenoProfileId);
            fileProfile.Items = new List<AldenoProfileItem>();
            // Unlike the Express backend, every profile item is sent, with no include filter. Each
            // item takes the value of the attribute whose `DisplayName` equals the item name.
            foreach (AldenoProfileItem item in profileItems)
            {
                weldeRel.Data.Profiling.AldenoAttribute a = directory.Profile.Attributes.Where(attr => attr.DisplayName == item.Name).FirstOrDefault();

                if (a != null)
                {
                    item.Value = a.Value;
                }

                fileProfile.Items.Add(item);
            }

            // The returned profile is stored in `fileProfile`, but the method returns the
            // directory.
            fileProfile = onlineApiClient.CreateAldenoObjectProfile(fileProfile);           

            return directory;
        }

        public override AldenoDoc GetById(long id)
        {
            AldenoObject obj = onlineApiClient.GetAldenoObjectById(id);
            // Drawers and folders get their own conversion; every other type falls through to the
            // file conversion.
            switch (obj.TypeEnum)
            {
                case AldenoObjectType.Drawer:
                    return AldenoObjectConverter.AldenoObjectToAldenoDrawer(obj);
                case AldenoObjectType.Folder:
                    return AldenoObjectConverter.AldenoObjectToAldenoDirectory(obj);

            }
            return AldenoObjectConverter.AldenoObjectToAldenoFile(obj, true);
        }

        public override IEnumerable<AldenoDoc> GetAllNodesByParentId(long parentDocID)
        {            
            // Drops children the converter returns as null; the conversion and the filter run only
            // when the result is enumerated.
            return onlineApiClient.GetAldenoObjectChildren(parentDocID).Select(o => AldenoObjectConverter.AldenoObjectToAldenoDoc(o)).Where(o=>o!=null);
        }
    }
}
