/*
 * Reads and writes drawers as Express API nodes of drawer type, with an optional per-cabinet
 * drawer cache. GetDrawersByCabinetId fills the cache on a miss, and SaveDrawer appends each new
 * drawer to it. GetDrawerByName reads through GetDrawersByCabinetId, while GetDrawerById and
 * GetDrawersByAccountId always query the API. GetByPath resolves the account and cabinet by name,
 * then hands off to the inherited GetByName. The cache is consulted only while ShouldCache is
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Data;
using BusinessLogic.Converters;
using DataAccess.EntityModel;
using ExpressApiClient;
using ExpressApiClient.Models;
using weldeRel.Data.Profiling;
using BusinessLogic.Cabinet;
using BusinessLogic.Account;
using System.IO;

namespace BusinessLogic.Drawer
{
    public class ExpressDrawerAccessor : DrawerAccessor
    {

        private bool ShouldCache { get; set; }

        /// <summary>
        /// Turning caching on leaves the cache empty until lookups or saves fill it. Turning it off
        /// discards every entry, so re-enabling it later starts fresh.
        /// </summary>
        public void SetShouldCache(bool shouldCache)
        {
            ShouldCache = shouldCache;
            if (!ShouldCache)
            {
                CachedDrawersByCabinetId.Clear();
            }
        }

        /// <summary>
        /// Keyed by cabinet id. On a cache hit the stored list itself is returned, not a copy, so
        /// changes a caller makes to it show up in later hits.
        /// </summary>
        private Dictionary<long, List<AldenoDrawer>> CachedDrawersByCabinetId{get;set;} = new Dictionary<long, List<AldenoDrawer>>();
        ExpressCabinetAccessor expressCabinetAccessor;
        AccountAccessor accountAccessor;

        public ExpressDrawerAccessor() : base()
        {
            profileAccessor = new BusinessLogic.Profile.ExpressProfileAccessor();
            expressCabinetAccessor =  new ExpressCabinetAccessor();
            accountAccessor = new ExpressAccountAccessor();
        }

        ExpressApiClient.ExpressApiClient apiClient => ExpressApiClient.ExpressApiClient.GetInstance();

        protected override AldenoDrawer SaveDrawer(AldenoDrawer drawer)
        {
            ExpressNode node = null;

            // The node carries the drawer's current DocID, its cabinet as parent, and the
            // signed-in account and user. The id the server returns then replaces DocID.
            ExpressNode nodeToSave = new ExpressNode
            {
                id = drawer.DocID.ToString(),
                name = drawer.DisplayName,
                parentID = drawer.CabinetID.ToString(),
                systemType = ExpressNodeType.Drawer,
                accountID = apiClient.CurrentAccount.accountID,
                createdBy = apiClient.UserName,
            };
            // A null node means the server did not create it; nothing is cached and null is
            // returned.
            node = apiClient.CreateNode(nodeToSave);
            if (node == null)
            {
                return null;
            }
            if (node != null && ShouldCache)
            {
                AddToCache(drawer);
            }
            drawer.DocID = Convert.ToInt64(node.id);
            // -1 stands for no profile: the drawer is returned with its new DocID and no node
            // profile is created.
            if (drawer.ProfileID == -1L)
            {
                return drawer;
            }

            // The profile's items come from the server. Each item is sent back with the value of
            // the first drawer attribute whose DisplayName equals the item name. Items without a
            // match keep the value the server supplied.
            var profile = apiClient.GetProfileById(drawer.ProfileID, apiClient.CurrentAccount.accountID);

            var nodeProfile = new ExpressNodeProfile
            {
                nodeID = (int)drawer.DocID,
                profileID = profile.id,
                profileName = profile.name

            };

            nodeProfile.profileItems = new System.Collections.Generic.List<ExpressProfileItem>();

            foreach (var item in profile.profileItems)
            {
                var attribute = drawer
                    .Profile
                    .Attributes
                    .Where(a => a.DisplayName == item.name)
                    .FirstOrDefault();

                if (attribute != null)
                {
                    item.value = attribute.Value;
                }

                nodeProfile.profileItems.Add(item);
            }

            nodeProfile = apiClient.CreateNodeProfile(nodeProfile);
            return drawer;
        }

        public override IEnumerable<AldenoDrawer> GetDrawersByCabinetId(long cabinetId)
        {
            // Non-positive ids return null without an API call; GetDrawerByName treats that null
            // as not found.
            if (cabinetId <= 0)
            {
                return null;
            }

            if (ShouldCache && CachedDrawersByCabinetId.ContainsKey(cabinetId))
            {
                return CachedDrawersByCabinetId[cabinetId];
            }

            var childrens = apiClient.GetChildrens(cabinetId);

            if (childrens == null)
            {
                return null;
            }

            var drawers = childrens
                .Where(d => d.systemType == ExpressNodeType.Drawer)
                .Select(o => ExpressObjectConverter.AldenoObjectToAldenoDrawer(o))
                .ToList();

            // Reached only when the cabinet has no cache entry, so this adds a new entry holding
            // the very list returned below.
            if (ShouldCache)
            {
                AddToCache(cabinetId, drawers);
            }
            return drawers;
        }

        public override AldenoDrawer GetDrawerById(long id)
        {
            if (id <= 0)
            {
                return null;
            }
            // A node that exists but is not a drawer, such as a cabinet id, gives null just like a
            // missing node.
            var drawer = apiClient.GetNode(id);
            if (drawer == null || drawer.systemType != ExpressNodeType.Drawer)
            {
                return null;
            }

            return ExpressObjectConverter.AldenoObjectToAldenoDrawer(drawer);
        }

        public override AldenoDrawer GetDrawerByName(string drawerName, long cabID)
        {
            var expressDrawers = GetDrawersByCabinetId(cabID);
            if (expressDrawers == null)
            {
                return null;
            }

            // Exact, case-sensitive match; with duplicate names the first in list order wins.
            return expressDrawers
                .Where<AldenoDrawer>(d => d.DisplayName == drawerName)
                .FirstOrDefault();
        }

        public override AldenoDrawer GetByPath(string path, bool create, bool saveProfileFieldsInDrawer, long? parentProfileId, Form form)
        {
            if (path == null)
            {
                return null;
            }

            // Empty entries are dropped, so on Windows "\Acct\Cab\\Drw\" gives the three parts
            // Acct, Cab and Drw. Any other part count returns null.
            var parts = path.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length != 3)
            {
                return null;
            }

            var accountName = parts[0];
            var cabinetName = parts[1];
            var drawerName = parts[2];

            var account = accountAccessor.GetByName(accountName);

            if (account == null || account.AccountId <= 0)
            {
                return null;
            }

            int accountId = Convert.ToInt32(account.Id);

            var cabinet = expressCabinetAccessor.GetByName(accountId, cabinetName);

            if (cabinet == null)
            {
                return null;
            }

            // Plain string equality, so drawer names match case-sensitively. drawerName fills both
            // name arguments of the inherited GetByName.
            Func<string, string, bool> compareAction = (aDrawerName, aName) =>
            {
                return aDrawerName == aName;
            };

            return GetByName(cabinet.CabinetID, drawerName, create, drawerName, compareAction, saveProfileFieldsInDrawer, parentProfileId, form);
        }

        internal override IEnumerable<AldenoDrawer> GetDrawersByAccountId(long? accountId)
        {
            if (accountId == null || accountId <= 0)
            {
                return null;
            }
            // Queries the account node's children directly and bypasses the cache. The
            // Where/Select is deferred, so conversion runs only when the caller enumerates.
            var nodes = apiClient.GetChildrens(accountId.Value);
            if (nodes == null)
            {
                return null;
            }
            return nodes
                .Where(n => n.systemType == ExpressNodeType.Drawer)
                .Select(o => ExpressObjectConverter.AldenoObjectToAldenoDrawer(o));
        }

        /// <summary>
        /// Appends to an existing entry, first replacing a null entry with an empty list. Otherwise
        /// the given list itself becomes the entry.
        /// </summary>
        private void AddToCache(long cabinetId, List<AldenoDrawer> aldenoDrawers)
        {
            if (CachedDrawersByCabinetId.ContainsKey(cabinetId))
            {
                if (CachedDrawersByCabinetId[cabinetId] == null)
                {
                    CachedDrawersByCabinetId[cabinetId] = new List<AldenoDrawer>();
                }
                CachedDrawersByCabinetId[cabinetId].AddRange(aldenoDrawers);
            }
            else
            {
                CachedDrawersByCabinetId.Add(cabinetId, aldenoDrawers);
            }
        }

        private void AddToCache(AldenoDrawer drawer)
        {
            // A drawer saved to cabinet 7 is appended under key 7, or starts a one-item entry if 7
            // had none.
            AddToCache(drawer.CabinetID, new List<AldenoDrawer> { drawer });
        }
    }
}
