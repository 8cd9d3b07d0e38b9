/*
 * Finds drawers in a cabinet by id, name, path, field values or profile values, and can create one
 * when no single drawer matches. Subclasses supply the storage: listing drawers per cabinet or
 * account, fetching one by id or name, and saving a new drawer. The name, path, field and profile
 * lookups share one pattern: load the cabinet's whole drawer list, filter it in memory, return the
 * only match, return null on several matches, and create only when nothing matched and create is
 * true. Creation always goes through CreateByName, which reuses a drawer with exactly the
 * requested name before calling SaveDrawer. The subclass constructor must set cabinetAccessor and
 * profileAccessor.
 */
using weldeRel.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BusinessLogic.Cabinet;
using BusinessLogic.Profile;
using System.ServiceModel;
using DataAccess.EntityModel;
using BusinessLogic.Helpers;
using DataAccess;
using ZonalOcrLogger;

namespace BusinessLogic.Drawer
{
    public abstract class DrawerAccessor
    {
        /// <summary>
        /// Used only by GetByPath, to turn the first path element into a cabinet id.
        /// </summary>
        protected CabinetAccessor cabinetAccessor;
        /// <summary>
        /// Used by GetByProfile to read drawer profiles, and by CreateByName when profile fields
        /// are copied into a new drawer.
        /// </summary>
        protected ProfileAccessor profileAccessor;

        /// <summary>
        /// Persists a new drawer; CreateByName returns whatever this returns, so the result should
        /// carry the stored drawer's id.
        /// </summary>
        protected abstract AldenoDrawer SaveDrawer(AldenoDrawer drawer);
        public AldenoDrawer GetById(long cabinetId, long id)
        {
            var drawers = GetDrawersByCabinetId(cabinetId);
            // Returns null both when the cabinet yields no list and when no drawer has that DocID.
            return drawers?.Where(item => item.DocID == id).FirstOrDefault();
        }
        public AldenoDrawer GetByAccountId(long accountId, long id)
        {
            var drawers = GetDrawersByAccountId(accountId);
            return drawers?.Where(item => item.DocID == id).FirstOrDefault();
        }
        public AldenoDrawer GetByName(long cabinetId, string name, bool create, string defaultName, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            // Substring match, so a search for "Inv" matches both "Invoices" and "Invoices 2"; two
            // hits make the lookup return null instead of picking one.
            Func<string, string, bool> compareAction = (drawerName, namePart) => drawerName.Contains(namePart);
            return GetByName(cabinetId, name, create, defaultName, compareAction, saveProfileFieldsInDrawer, parentProfileId, form);
        }
        /// <summary>
        /// A new drawer is named defaultName, not name, so the search text and the created name can
        /// differ.
        /// </summary>
        protected AldenoDrawer GetByName(long cabinetId, string name, bool create, string defaultName, Func<string, string, bool> compareAction, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            var drawers = GetDrawersByCabinetId(cabinetId)?.Where(item => compareAction(item.DisplayName, name));
            // Count() runs the filter over the list; with one hit the drawer is returned, with two
            // or more the result is ambiguous and null is returned without creating anything.
            if (drawers != null && drawers.Count() == 1)
            {
                return drawers.First();
            }
            else if (drawers != null && drawers.Count() > 1)
            {
                return null;
            }

            if (!create)
                return null;

            // Reached only when nothing matched; CreateByName may still return an existing drawer
            // if one is named exactly defaultName.
            return CreateByName(cabinetId, defaultName, saveProfileFieldsInDrawer, parentProfileId, form);
        }

        /// <summary>
        /// dont create if it already exist, return the existing drawer instead
        /// </summary>
        public AldenoDrawer CreateByName(long cabinetId, string name, bool SaveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {

            // An empty or null name creates nothing and returns null.
            if (string.IsNullOrEmpty(name))
                return null;

            var drawerList = this.GetDrawersByCabinetId(cabinetId).ToList();

            AldenoDrawer drawer = null;

            if (drawerList != null)
            {
                // Exact, case-sensitive comparison, independent of the comparer the caller
                // searched with; a drawer named "Invoices" is reused for name "Invoices" but not
                // for "invoices".
                drawer = drawerList.Select(item => item).Where(item => item.DisplayName == name).FirstOrDefault();
            }

            if (drawer != null)
            {
                return drawer;
            }

            drawer = new AldenoDrawer() { CabinetID = cabinetId, DisplayName = name };

            // Copies profile fields from the form into the new drawer before it is saved, so
            // SaveDrawer sees them.
            if (SaveProfileFieldsInDrawer)
                AldenoDocHelper.SaveProfileFieldsInAldenoDoc(profileAccessor, parentProfileId, form, drawer);

            drawer = SaveDrawer(drawer);

            return drawer;
        }

        public abstract IEnumerable<AldenoDrawer> GetDrawersByCabinetId(long cabinetId);
        public abstract AldenoDrawer GetDrawerById(long id);
        public abstract AldenoDrawer GetDrawerByName(string drawerName, long cabID);

        /// <summary>
        /// Internal, so only GetByAccountId and the manager call it.
        /// </summary>
        internal abstract IEnumerable<AldenoDrawer> GetDrawersByAccountId(long? accountId);

        public AldenoDrawer GetByPath(string path, bool create)
        {
            return GetByPath(path, create, false, null, null);
        }

        public virtual AldenoDrawer GetByPath(string path, bool create, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            if (path == null)
                return null;

            // Empty entries are dropped, so with a backslash separator "\Finance\Invoices\"
            // becomes ["Finance", "Invoices"].
            var pathElements = path.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            // Only a cabinet plus drawer pair is accepted; "Finance" or "Finance\2024\Invoices"
            // gives null.
            if (pathElements.Length != 2)
            {
                return null;
            }

            var cabinetName = pathElements[0];
            var drawerName = pathElements[1];

            var cabinet = cabinetAccessor.GetByName(cabinetName);

            if (cabinet == null)
            {
                return null;
            }

            // Path lookups need the exact drawer name, and the same name is used if a drawer has
            // to be created.
            Func<string, string, bool> compareAction = (aDrawerName, aName) => aDrawerName == aName;

            return GetByName(cabinet.CabinetID, drawerName, create, drawerName, compareAction, saveProfileFieldsInDrawer, parentProfileId, form);
        }

        protected DrawerAccessor()
        {

        }

        public AldenoDrawer GetByFields(long cabinetId, IEnumerable<string> fieldValues, bool create, string defaultName, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            var drawers = GetDrawersByCabinetId(cabinetId);
            if (drawers != null)
            {
                foreach (var fieldValue in fieldValues)
                {
                    // Each value narrows the previous filter, so every value must equal the same
                    // DisplayName; two different values leave no drawer, while an empty
                    // fieldValues leaves the whole list unfiltered.
                    drawers = drawers.Where(item => item.DisplayName.Equals(fieldValue));
                }

                if (drawers != null)
                {
                    // Count() re-runs the chained filters; one match is returned, several give
                    // null without creating.
                    if (drawers.Count() == 1)
                        return drawers.FirstOrDefault();
                    else if (drawers.Count() > 1)
                        return null;
                }
            }

            if (!create)
                return null;

            return CreateByName(cabinetId, defaultName, saveProfileFieldsInDrawer, parentProfileId, form);
        }

        public AldenoDrawer GetByProfile(long cabinetId, Dictionary<long, string> profileValues, bool create, string defaultName, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            var drawers = GetDrawersByCabinetId(cabinetId);
            List<AldenoDrawer> foundDrawers = new List<AldenoDrawer>();
            // Profiles for all drawers are fetched in one batch call and then matched to drawers
            // by DocID in memory.
            var docProfiles = profileAccessor.GetDocProfileBatch(drawers.Select(i => i.DocID).ToList());
            foreach (var drawer in drawers)
            {
                // A ProfileID of -1 marks a drawer without a profile, so it can never match.
                var profile = docProfiles.FirstOrDefault(i => i.DocID == drawer.DocID && i.ProfileID != -1);
                if (profile != null && profileAccessor.CheckDocProfileValues(profile, profileValues))
                {
                    foundDrawers.Add(drawer);
                }
            }

            if (foundDrawers != null)
            {
                // One profile match returns that drawer; several return null and nothing is
                // created.
                if (foundDrawers.Count == 1)
                    return foundDrawers[0];
                else if (foundDrawers.Count > 1)
                    return null;
            }

            if (create)
                return CreateByName(cabinetId, defaultName, saveProfileFieldsInDrawer, parentProfileId, form);

            return null;
        }
    }
}
