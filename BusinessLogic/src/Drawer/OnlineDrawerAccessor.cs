/*
 * Stores drawers through the online API client, where a drawer is an AldenoObject of type Drawer
 * whose parent is its cabinet. The constructor wires the online profile and cabinet accessors into
 * the base class, and every call goes through the shared OnlineApiClient instance. Saving creates
 * the object, copies the cabinet's permissions onto it and writes the new id back. If the drawer
 * carries a profile, saving then creates an object profile filled from the drawer's attribute
 * values. Reads convert API objects with AldenoObjectConverter, and lookups by account yield an
 * empty list.
 */
using System.Collections.Generic;
using System.Linq;
using BusinessLogic.Cabinet;
using BusinessLogic.Converters;
using BusinessLogic.Profile;
using weldeRel.Data;
using gardeNix;
using gardeNix.Models;

namespace BusinessLogic.Drawer
{
    public class OnlineDrawerAccessor : DrawerAccessor
    {
        public OnlineDrawerAccessor() : base()
        {
            profileAccessor = new OnlineProfileAccessor();
            cabinetAccessor = new OnlineCabinetAccessor();
        }

        /// <summary>
        /// Re-reads the shared client on each access instead of keeping a reference.
        /// </summary>
        private OnlineApiClient onlineApiClient => OnlineApiClient.GetInstance();

        protected override AldenoDrawer SaveDrawer(AldenoDrawer drawer)
        {
            AldenoObject aldenoObjectDrawer = null;
            // The drawer's cabinet becomes the parent object, and the current API user is recorded
            // as the creator.
            var aldenoObject = new AldenoObject
            {
                AldenoObjectId = drawer.DocID,
                Name = drawer.DisplayName,
                ParentAldenoObjectId = drawer.CabinetID,
                Extension = "",
                TypeEnum = AldenoObjectType.Drawer,
                CreatedByUser = onlineApiClient.GetCurrentUser()
            };

            aldenoObjectDrawer = onlineApiClient.CreateAldenoObject(aldenoObject);

            if (aldenoObjectDrawer != null)
            {
                // Permissions are copied only once the object exists, because the copy needs the
                // new object's id.
                onlineApiClient.CopyParentPermissionsToChild(drawer.CabinetID, aldenoObjectDrawer.AldenoObjectId);
            }

            // If CreateAldenoObject returned null, this line throws NullReferenceException.
            drawer.DocID = aldenoObjectDrawer.AldenoObjectId;

            // A ProfileID of -1 means the drawer has no profile, so it is returned with just its
            // new id.
            if (drawer.ProfileID == -1)
                return drawer;

            // First() throws if no profile from GetProfiles has the drawer's ProfileID.
            var profile = onlineApiClient.GetProfiles().Where(p => p.AldenoProfileId == drawer.ProfileID).First();

            var aldenoDocProfile = new AldenoObjectProfile
            {
                AldenoObjectId = drawer.DocID,
                AldenoProfile = profile,
            };


            var profileItems = onlineApiClient.GetProfileItems(profile.AldenoProfileId);
            aldenoDocProfile.Items = new List<AldenoProfileItem>();
            // Each profile item takes the value of the drawer attribute with the same display
            // name; for example item "Year" gets attribute "Year" = "2024", while an item with no
            // matching attribute keeps the value returned by GetProfileItems.
            foreach (var item in profileItems)
            {
                // add values of the profile
                var attrib = drawer.Profile.Attributes.Where(a => a.DisplayName == item.Name).FirstOrDefault();
                if (attrib != null)
                {
                    item.Value = attrib.Value;
                }

                aldenoDocProfile.Items.Add(item);
            }

            // Created after DocID is set, because the object profile is keyed by the new drawer's
            // id.
            aldenoDocProfile = onlineApiClient.CreateAldenoObjectProfile(aldenoDocProfile);
            return drawer;
        }

        public override IEnumerable<AldenoDrawer> GetDrawersByCabinetId(long cabinetId)
        {
            return onlineApiClient.GetDrawers(cabinetId).Select(o => AldenoObjectConverter.AldenoObjectToAldenoDrawer(o));
        }


        public override AldenoDrawer GetDrawerById(long id)
        {
            var obj = onlineApiClient.GetAldenoObjectById(id);
            // A missing object, or an id that belongs to a cabinet or document, gives null.
            if (obj == null || obj.TypeEnum != AldenoObjectType.Drawer)
                return null;

            return AldenoObjectConverter.AldenoObjectToAldenoDrawer(obj);
        }

        public override AldenoDrawer GetDrawerByName(string drawerName, long cabID)
        {
            var allDrawers = GetDrawersByCabinetId(cabID);
            if (allDrawers == null)
                return null;

            // Exact, case-sensitive match; if several drawers share the name, the first one
            // returned by the API wins.
            return allDrawers.Where(d => d.DisplayName == drawerName).FirstOrDefault();
        }

        internal override IEnumerable<AldenoDrawer> GetDrawersByAccountId(long? accountId)
        {
            // So GetByAccountId in the base class finds nothing and returns null for this backend.
            return new List<AldenoDrawer>();
        }
    }
}
