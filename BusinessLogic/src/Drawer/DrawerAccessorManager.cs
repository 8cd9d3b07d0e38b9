/*
 * Gives callers one process-wide entry point to drawer operations and picks the storage backend
 * from the login mode. The first GetInstance(loginMode) call builds the shared instance. Later
 * calls return that instance unchanged, even when they pass a different mode. The parameterless
 * GetInstance throws until that first call has happened. Each public method forwards to the chosen
 * DrawerAccessor, so matching, ambiguity and creation rules come from the base class and the
 * selected subclass.
 */
using System;
using System.Collections.Generic;
using BusinessLogic.Enums;
using weldeRel.Data;
using BusinessLogic.Helpers;
using DataAccess.EntityModel;
using DataAccess;
using BusinessLogic.Cabinet;
using ZonalOcrLogger;

namespace BusinessLogic.Drawer
{
    public class DrawerAccessorManager
    {

        /// <summary>
        /// Shared by every caller in the process; it is set once by the first
        /// GetInstance(loginMode) call.
        /// </summary>
        private static DrawerAccessorManager drawerAccessorManager = null;

        /// <summary>
        /// Backend chosen in the constructor; every public method below forwards to it.
        /// </summary>
        private DrawerAccessor drawerAccessor { get; set; }

        /// <summary>
        /// Only the Express backend supports caching; for the Desktop and online backends the flag
        /// is ignored.
        /// </summary>
        public void SetShouldCache(bool shouldCache)
        {
            if (drawerAccessor is ExpressDrawerAccessor)
            {
                (drawerAccessor as ExpressDrawerAccessor).SetShouldCache(shouldCache);
            }
        }

        /// <summary>
        /// Desktop, Utopia and AldenoOnline each map to one backend; any other mode leaves
        /// drawerAccessor null.
        /// </summary>
        public DrawerAccessorManager(LoginMode loginMode)
        {
            if (loginMode == LoginMode.Desktop)
                this.drawerAccessor = new DesktopDrawerAccessor();
            if (loginMode == LoginMode.Utopia)
                this.drawerAccessor = new ExpressDrawerAccessor();
            if (loginMode == LoginMode.AldenoOnline)
                this.drawerAccessor = new OnlineDrawerAccessor();
        }

        /// <summary>
        /// loginMode matters only on the first call; if the instance was first built for
        /// AldenoOnline, a later call with Desktop still returns the online backend.
        /// </summary>
        public static DrawerAccessorManager GetInstance(LoginMode loginMode)
        {
            if (drawerAccessorManager == null)
            {
                drawerAccessorManager = new DrawerAccessorManager(loginMode);
            }

            return drawerAccessorManager;
        }

        public static DrawerAccessorManager GetInstance()
        {
            if (drawerAccessorManager == null)
            {
                // Reached when no caller has yet run GetInstance(loginMode), so no backend has
                // been chosen.
                throw new Exception("please initialize drawerAccessorManager object before using it");
            }

            return drawerAccessorManager;
        }

        public IEnumerable<AldenoDrawer> GetDrawersByCabinetId(long cabinetId)
        {
            return this.drawerAccessor.GetDrawersByCabinetId(cabinetId);
        }

        public AldenoDrawer GetDrawerById(long id)
        {
            return this.drawerAccessor.GetDrawerById(id);
        }
        public AldenoDrawer GetDrawerByName(string drawerName, long cabID)
        {
            return this.drawerAccessor.GetDrawerByName(drawerName, cabID);
        }

        public AldenoDrawer GetById(long cabinetId, long id)
        {
            return this.drawerAccessor.GetById(cabinetId, id);
        }
        public AldenoDrawer GetByAccountId(long accountId, long id)
        {
            return this.drawerAccessor.GetByAccountId(accountId, id);
        }
        public AldenoDrawer GetByName(long cabinetId, string name, bool create, string defaultName, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            return this.drawerAccessor.GetByName(cabinetId, name, create, defaultName, saveProfileFieldsInDrawer, parentProfileId, form);
        }

        /// <summary>
        /// dont create if it already exist, return the existing drawer instead
        /// </summary>
        public AldenoDrawer CreateByName(long cabinetId, string name, bool SaveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            // Returns null for an empty name before reaching the backend, which makes the same
            // check itself.
            if (string.IsNullOrEmpty(name))
                return null;

            return this.drawerAccessor.CreateByName(cabinetId, name, SaveProfileFieldsInDrawer, parentProfileId, form);
        }


        /// <summary>
        /// Expects "cabinet" + separator + "drawer"; any other number of path parts gives null.
        /// </summary>
        public AldenoDrawer GetByPath(string path, bool create)
        {
            return this.drawerAccessor.GetByPath(path, create);
        }
        public AldenoDrawer GetByPath(string path, bool create, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            return this.drawerAccessor.GetByPath(path, create, saveProfileFieldsInDrawer, parentProfileId, form);
        }

        /// <summary>
        /// A drawer matches only if its DisplayName equals every field value; see the base class
        /// for the create rules.
        /// </summary>
        public AldenoDrawer GetByFields(long cabinetId, IEnumerable<string> fieldValues, bool create, string defaultName, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            return this.drawerAccessor.GetByFields(cabinetId, fieldValues, create, defaultName, saveProfileFieldsInDrawer, parentProfileId, form);

        }

        public AldenoDrawer GetByProfile(long cabinetId, Dictionary<long, string> profileValues, bool create, string defaultName, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            return this.drawerAccessor.GetByProfile(cabinetId, profileValues, create, defaultName, saveProfileFieldsInDrawer, parentProfileId, form);
        }

        /// <summary>
        /// On the online backend this is always an empty list.
        /// </summary>
        public IEnumerable<AldenoDrawer> GetDrawersByAccountId(long? accountId)
        {
            return this.drawerAccessor.GetDrawersByAccountId(accountId);
        }
    }
}
