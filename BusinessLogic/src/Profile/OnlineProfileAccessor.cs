/*
 * Implements the profile accessor against the shared gardeNix OnlineApiClient and converts server
 * models with AldenoObjectConverter. Lookups by id or name fetch the whole profile list and filter
 * it locally, and document profiles are read one request per document without caching. Saving
 * matches each attribute to an existing server item by display name and type and creates the
 * missing items. It then either creates the profile together with its items or sends the items for
 * the existing profile.
 */
using System.Linq;
using System.Collections.Generic;

using weldeRel.Data.Profiling;

using BusinessLogic.Converters;

namespace BusinessLogic.Profile
{
    public class OnlineProfileAccessor : ProfileAccessor
    {
        /// <summary>
        /// Server id of the default profile: GetAllProfiles leaves it out when skipDefault is set,
        /// and GetNoProfile falls back to it.
        /// </summary>
        private const int DefaultProfileId = 1;

        public override AldenoProfile GetProfileById(long profileId)
        {
            // Every call downloads the full profile list and filters it by AldenoProfileId; an
            // unknown id gives null.
            var apiProfile = onlineApiClient.GetProfiles().Where(p => p.AldenoProfileId == profileId).FirstOrDefault();
            if (apiProfile == null) return null;
            return AldenoObjectConverter.ApiAldenoProfileToCoreAldenoProfile(apiProfile);
        }

        private gardeNix.OnlineApiClient onlineApiClient { get { return gardeNix.OnlineApiClient.GetInstance(); } }


        public override AldenoProfile GetDocProfile(long docId)
        {
            var profile = onlineApiClient.GetAldenoObjectProfile(docId);
            // Both the object profile and its inner AldenoProfile must be present, otherwise the
            // document counts as having no profile.
            if (profile == null || profile.AldenoProfile == null) return null;
            return AldenoObjectConverter.ApiAldenoObjectProfileToCoreAldenoProfile(profile);
        }

        public override List<AldenoProfile> GetDocProfileBatch(List<long> docIds)
        {
            List<AldenoProfile> profiles = new List<AldenoProfile>();

            // One request per id with nulls kept, so the result lines up index by index with
            // docIds, unlike the Express batch, which drops missing profiles.
            foreach(var id in docIds) {
                profiles.Add( GetDocProfile(id));
            }

            return profiles;
        }

        public override IEnumerable<AldenoProfile> GetAllProfiles(bool skipDefault = true)
        {
            var apiProfiles = onlineApiClient.GetProfiles();
            if (skipDefault) apiProfiles = apiProfiles.Where(p => p.AldenoProfileId != DefaultProfileId);
            return apiProfiles.Select(p => AldenoObjectConverter.ApiAldenoProfileToCoreAldenoProfile(p));
        }

        public override IEnumerable<AldenoAttribute> GetAllAttributes()
        {
            var profileItems = onlineApiClient.GetProfileItems();
            if (profileItems == null) return null;
            return profileItems.Select(item => AldenoObjectConverter.AldenoProfileItemToAldenoAttribute(item));
        }

        public override AldenoProfile GetProfileByName(string name)
        {
            // Exact, case-sensitive name match; the first profile with that name wins.
            var apiProfile = onlineApiClient.GetProfiles().Where(p => p.Name == name).FirstOrDefault();

            if (apiProfile == null) return null;

            return AldenoObjectConverter.ApiAldenoProfileToCoreAldenoProfile(apiProfile);
        }

        /// <summary>
        /// Each call fetches and converts the full attribute list, so SaveProfile makes one such
        /// request per attribute.
        /// </summary>
        private AldenoAttribute GettAttributeByNameAndType(string name, AldenoAttributeType type)
        {
            var attributes = GetAllAttributes();
            return attributes.Where(a => a.DisplayName == name && a.Type == type).FirstOrDefault();
        }

        public override void SaveProfile(AldenoProfile profile)
        {
            if (string.IsNullOrEmpty(profile.DisplayName)) throw new System.Exception("DisplayName of the Profile is empty");
            // A profile whose id is not found on the server is treated as new.
            var apiProfile = GetProfileById(profile.ProfileID);

            var newApiProfile = new gardeNix.Models.AldenoProfile
            {
                Name = profile.DisplayName,
            };

            var apiProfileItems = new List<gardeNix.Models.AldenoProfileItem>();
            if (profile.Attributes != null)
            {
                foreach (var attr in profile.Attributes)
                {
                    var existingItem = GettAttributeByNameAndType(attr.DisplayName, attr.Type);
                    // If the given attribute is new for Online account, we should add it
                    if (attr.AttributeID == -1 && existingItem != null)
                        attr.AttributeID = existingItem.AttributeID;

                    // List attributes get their list data folded into the item name by
                    // ListDataToPresetValuesName; other types use the display name as is.
                    var apiProfileItem = new gardeNix.Models.AldenoProfileItem
                    {
                        AldenoProfileItemId = attr.AttributeID,
                        Name = attr.Type == AldenoAttributeType.List ? AldenoObjectConverter.ListDataToPresetValuesName(attr.DisplayName, attr.Data) : attr.DisplayName,
                        TypeEnum = AldenoObjectConverter.AldenoAttributeTypeToApiTypeEnum(attr.Type),
                        Value = attr.Value == null ? string.Empty : attr.Value,
                        IsRequired = attr.Required
                    };

                    // Options start empty, and the Type string is derived from TypeEnum so the two
                    // fields agree.
                    apiProfileItem.ValueOptions = new List<gardeNix.Models.AldenoProfileItemOption>();
                    apiProfileItem.Type = AldenoObjectConverter.TypeEnumToString(apiProfileItem.TypeEnum);

                    if (existingItem == null)
                    {
                        // For a new item the object returned by the server, with its assigned id,
                        // replaces the local one.
                        apiProfileItem = onlineApiClient.CreateProfileItem(apiProfileItem);
                        if (apiProfileItem.Value == null) apiProfileItem.Value = string.Empty;
                    }

                    apiProfileItems.Add(apiProfileItem);
                }
            }
            // A new profile is created together with its items in one call, and its server id is
            // written back. An existing one only has its items sent, keyed by ProfileID, and the
            // name built above is not sent in that case.
            if (apiProfile == null)
            {
                // Create ALDENO Profile on Server in case of new profile
                newApiProfile = onlineApiClient.CreateProfile(newApiProfile, apiProfileItems);
                profile.ProfileID = newApiProfile.AldenoProfileId;
            }
            else
            {
                apiProfileItems = onlineApiClient.UpdateProfileItems(profile.ProfileID, apiProfileItems).ToList();
            }
        }

        public override AldenoProfile GetNoProfile()
        {
            // Case-sensitive, unlike the Express accessor's name lookup.
            AldenoProfile profile = GetProfileByName("No Profile");
            if (profile == null)
            {
                // Fallback when no profile is named "No Profile".
                profile = GetProfileById(DefaultProfileId);
            }
            return profile;
        }


    }
}
