/*
 * Reads and writes profiles through the shared ExpressApiClient instance and converts between
 * server models and core AldenoProfile/AldenoAttribute objects with ExpressObjectConverter.
 * Document profiles can be fetched one at a time or in a batch. The batch path can remember
 * results per document id, including documents with no profile, in a dictionary that lives as long
 * as this accessor and is emptied when caching is switched off. Saving goes in three steps:
 * SyncProfileItems makes sure every attribute exists as a server profile item, then the profile is
 * created or updated, then UpdateProfileItems attaches the items to it.
 */
using System.Linq;
using System.Collections.Generic;
using System.ServiceModel;

using weldeRel.Data.Profiling;

using BusinessLogic.Converters;
using ExpressApiClient.Exceptions;
using System;

namespace BusinessLogic.Profile
{
    public class ExpressProfileAccessor : ProfileAccessor
    {
        /// <summary>
        /// Off by default, so GetDocProfileBatch neither reads nor fills the cache until
        /// SetShouldCache(true) is called.
        /// </summary>
        bool ShouldCache { get; set; }
        public void SetShouldCache(bool shouldCache)
        {
            ShouldCache = shouldCache;
            // Turning caching off drops every stored entry, so switching it back on later starts
            // empty rather than serving old results.
            if (!ShouldCache) DocIdToProfileCache.Clear();
        }

        public override AldenoProfile GetProfileById(long profileId)
        {
            // Looked up within the current account; a null from the server is passed on as null.
            var apiProfile = apiClient.GetProfileById(profileId, apiClient.CurrentAccount.accountID);

            if (apiProfile == null) return null;

            return ExpressObjectConverter.ApiAldenoProfileToCoreAldenoProfile(apiProfile, apiClient.CurrentAccount.accountID);
        }

        /// <summary>
        /// Keyed by document id; a null value records that the document was looked up and had no
        /// profile, which lets later batches skip it.
        /// </summary>
        private Dictionary<long, AldenoProfile> DocIdToProfileCache { get; set; } = new Dictionary<long, AldenoProfile>();

        /// <summary>
        /// Resolved on every access, so each call goes to whatever instance GetInstance returns at
        /// that moment.
        /// </summary>
        private ExpressApiClient.ExpressApiClient apiClient { get { return ExpressApiClient.ExpressApiClient.GetInstance(); } }

        public override AldenoProfile GetDocProfile(long docId)
        {
            var profile = apiClient.GetNodeProfile(docId);
            if (profile == null) return null;
            return ExpressObjectConverter.ApiAldenoObjectProfileToCoreAldenoProfile(profile);
        }

        /// <summary>
        /// Results come back in two groups: cached profiles first, in docIds order, then fetched
        /// ones in the order of the ids left to find, so the output need not follow docIds.
        /// Documents with no profile are left out, and a repeated id yields its profile once per
        /// occurrence. Example with caching on: docIds [5, 7, 9] and a cache holding 7→P7 and
        /// 9→null gives P7 from the cache, fetches only 5, and returns [P7, P5].
        /// </summary>
        public override List<AldenoProfile> GetDocProfileBatch(List<long> docIds)
        {
            List<AldenoProfile> profiles = new List<AldenoProfile>();

            // Read from Cache

            if (ShouldCache) {
                foreach( long id in docIds.Where(i => DocIdToProfileCache.ContainsKey(i)).ToList()) {
                    // A cached null means the document has no profile; it is skipped here and also
                    // kept out of the ids to fetch below.
                    if (DocIdToProfileCache[id] != null) profiles.Add( DocIdToProfileCache[id] );
                }
            }
            // Get new ids
            List<long> idsToFind = ShouldCache ? docIds.Where(i => !DocIdToProfileCache.ContainsKey(i)).ToList() : docIds;
            // With caching off every requested id is fetched, since idsToFind is docIds itself.
            if (idsToFind.Count > 0) { 
                List<AldenoProfile> idsProfiles = null; 
                try {
                    List<ExpressApiClient.Models.ExpressNodeProfile> batch = apiClient.GetNodeProfileBatch(idsToFind);
                    // Nothing is cached in this case, so the same ids are requested again next
                    // time.
                    if (batch == null) return profiles; // If called leaves - return what is fromcache
                    idsProfiles = batch.ConvertAll((profile) => { return ExpressObjectConverter.ApiAldenoObjectProfileToCoreAldenoProfile(profile); });
                } // if the server upgrade is required, just do the old thing.
                catch (ExpressApiClient.Exceptions.UpgradeRequiredException) {
                    // Fallback for servers that reject the batch call: one GetDocProfile request
                    // per id, which can add nulls for documents without a profile.
                    idsProfiles = new List<AldenoProfile>();
                    foreach(long id in idsToFind) {
                        idsProfiles.Add(GetDocProfile(id));
                    }
                }
                // Put results into custom dictionary ( to deal with duplicated keys ) and add values to cache (including nulls)
                Dictionary<long,AldenoProfile> profilesDictionary = idsProfiles.Where(p => p != null).GroupBy(k => k.DocID).ToDictionary(g => g.Key, g => g.First());
                foreach (var id in idsToFind) {
                    AldenoProfile newProfile;
                    // Ids the server returned no profile for leave newProfile null.
                    profilesDictionary.TryGetValue( id, out newProfile);
                    // Null results are cached too, so documents without a profile are not
                    // requested again.
                    if (ShouldCache) DocIdToProfileCache[id] = newProfile;
                    if (newProfile != null) profiles.Add( newProfile );
                }
            }
  
            return profiles;
        }

        public override IEnumerable<AldenoProfile> GetAllProfiles(bool skipDefault = true)
        {
            // skipDefault is not consulted here; every profile the current account returns is
            // converted.
            return apiClient.GetProfiles(apiClient.CurrentAccount.accountID).Select(p => ExpressObjectConverter.ApiAldenoProfileToCoreAldenoProfile(p, apiClient.CurrentAccount.accountID));
        }

        public override IEnumerable<AldenoAttribute> GetAllAttributes()
        {
            var profileItems = apiClient.GetProfileItems();
            // A null item list from the server yields null rather than an empty sequence, so
            // callers must check.
            if (profileItems == null) return null;
            return profileItems.Select(item => ExpressObjectConverter.AldenoProfileItemToAldenoAttribute(item));
        }

        public override AldenoProfile GetProfileByName(string name)
        {
            // Names are matched case-insensitively first; among those an exact-case match wins,
            // otherwise the first case-insensitive one is taken. Example: asking for "Invoice"
            // with "INVOICE" and "Invoice" on the server returns "Invoice"; with only "INVOICE" it
            // returns that one.
            var allProfiles = apiClient.GetProfiles(apiClient.CurrentAccount.accountID).Where(p => p.name.ToLower() == name.ToLower());
            var apiProfile = allProfiles.FirstOrDefault(p => p.name == name);
            if (apiProfile == null) apiProfile = allProfiles.FirstOrDefault();
            if (apiProfile == null) return null;
            return ExpressObjectConverter.ApiAldenoProfileToCoreAldenoProfile(apiProfile, apiClient.CurrentAccount.accountID);
        }

        /// <summary>
        /// Returns the first attribute whose display name and type both match exactly, or null.
        /// </summary>
        private AldenoAttribute GettAttributeByNameAndType(string name, AldenoAttributeType type)
        {
            var attributes = GetAllAttributes();
            return attributes.Where(a => a.DisplayName == name && a.Type == type).FirstOrDefault();
        }

        /// <summary>
        /// Adds each item the profile does not already list, matched by id, and sends the profile
        /// to the server after each item, carrying the returned profile into the next round. With
        /// an empty item list no update call is made and the input is returned as is.
        /// </summary>
        private ExpressApiClient.Models.ExpressProfile UpdateProfileItems(ExpressApiClient.Models.ExpressProfile apiProfile, List<ExpressApiClient.Models.ExpressProfileItem> apiProfileItems)
        {
            foreach (var pi in apiProfileItems)
            {
                if (!apiProfile.profileItems.Any(item => item.id == pi.id))
                    apiProfile.profileItems.Add(pi);
                apiProfile = apiClient.UpdateProfile(apiProfile);
            }
            return apiProfile;
        }

        /// <summary>
        /// Builds the server item list for a profile's attributes and creates on the server any
        /// attribute that has no item with the same display name and type. As a side effect, an
        /// attribute with AttributeID -1 takes the id of a matching existing item, so the caller's
        /// profile object is changed. A profile with null Attributes gives an empty list.
        /// </summary>
        private List<ExpressApiClient.Models.ExpressProfileItem> SyncProfileItems(AldenoProfile profile)
        {
            var apiProfileItems = new List<ExpressApiClient.Models.ExpressProfileItem>();
            if (profile.Attributes == null) return apiProfileItems;

            var allAttributes = GetAllAttributes();

            // Match fields of profile with profile items of current account
            foreach (var attr in profile.Attributes)
            {
                var existingItem = allAttributes.Where(a => a.DisplayName == attr.DisplayName && a.Type == attr.Type).FirstOrDefault();

                // If the given attribute is new for Express account, we should add it
                if (attr.AttributeID == -1 && existingItem != null)
                    attr.AttributeID = existingItem.AttributeID;

                // Null values are sent as empty strings, and every item is marked included.
                var apiProfileItem = new ExpressApiClient.Models.ExpressProfileItem
                {
                    id = (int)attr.AttributeID,
                    name = attr.DisplayName,
                    type = (int)ExpressObjectConverter.AldenoAttributeTypeToApiTypeEnum(attr.Type),
                    value = attr.Value == null ? string.Empty : attr.Value,
                    required = attr.Required,
                    position = attr.OrderValue,
                    include = true,
                    accountID = apiClient.CurrentAccount.accountID,
                };

                if (existingItem == null)
                {
                    // The item returned by the server replaces the one built above, so it carries
                    // the server-assigned id; a null return aborts the whole save before the
                    // profile itself is touched.
                    apiProfileItem = apiClient.CreateProfileItem(apiProfileItem);
                    if (apiProfileItem == null) throw new Exception("Unable to create missing profile item");
                    apiProfileItem.include = true;
                    if (apiProfileItem.value == null) apiProfileItem.value = string.Empty;
                }

                apiProfileItems.Add(apiProfileItem);
            }
            return apiProfileItems;
        }

        /// <summary>
        /// Requires a non-empty DisplayName. A negative ProfileID skips the lookup and means a new
        /// profile, as does an id the server cannot find.
        /// </summary>
        public override void SaveProfile(AldenoProfile profile)
        {
            if (string.IsNullOrEmpty(profile.DisplayName)) throw new Exception("DisplayName of the Profile is empty");

            var apiProfile = profile.ProfileID < 0 ? null : apiClient.GetProfileById(profile.ProfileID, apiClient.CurrentAccount.accountID);

            // For an existing profile the server's id and account are reused; a new one gets id 0
            // and the current account.
            ExpressApiClient.Models.ExpressProfile newApiProfile = new ExpressApiClient.Models.ExpressProfile
            {
                name = profile.DisplayName,
                accountID = apiProfile == null ? apiClient.CurrentAccount.accountID : apiProfile.accountID,
                id = apiProfile == null ? 0 : apiProfile.id
            };

            // First create missing profile items (if there are any) and sync them with profile attributes
            List<ExpressApiClient.Models.ExpressProfileItem> apiProfileItems = SyncProfileItems(profile);

            // If profile not found create new one
            if ((apiProfile == null))
            {
                // Create ALDENO Profile on Server in case of new profile
                newApiProfile = apiClient.CreateProfile(newApiProfile);
                // The new server id is written back so the caller's profile can later be saved
                // again as an update.
                profile.ProfileID = newApiProfile.id;
            }
            else
            {
                newApiProfile = apiClient.UpdateProfile(newApiProfile);

            }
            // Items are attached after the create or update, so they go to the profile id the
            // server holds.
            UpdateProfileItems(newApiProfile, apiProfileItems);
        }
    
        /// <summary>
        /// Looks up the profile named "No Profile" case-insensitively through GetProfileByName and
        /// falls back to the profile with id 2 when none has that name; the result can still be
        /// null.
        /// </summary>
        public override AldenoProfile GetNoProfile()
        {
            AldenoProfile profile = GetProfileByName("No Profile");
            if (profile == null)
            {
                int id = 2;
                profile = GetProfileById(id);
            }

            return profile;
        }



    }
}
