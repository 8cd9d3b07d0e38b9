// Stand-in for the product's own server (not in the tree, can't be had): the ServerTasks
// operations of the profile editor (attributes saved and deleted, profiles deleted) and of the
// items' profile values, each doing its work on the in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        #region Profile editor

        /// <summary>
        /// Adds (AttributeID of 0 or less) or replaces an attribute, without a value; the profiles
        /// that use it get the new copy in its place. Attribute names are unique (case ignored).
        /// </summary>
        public AldenoAttribute DocSaveAttribute(long currentUserID, AldenoAttribute attribute)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var all = _store.Attributes.Values.Concat(_store.Profiles.Values.SelectMany(p => p.Attributes)).ToList();
                if (all.Any(a => a.AttributeID != attribute.AttributeID && SameName(a.DisplayName, attribute.DisplayName)))
                {
                    throw Fault(AldenoServerError.ErrorCode.DuplicateName);
                }
                if (attribute.AttributeID > 0 && !all.Any(a => a.AttributeID == attribute.AttributeID))
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                var saved = ProductServerStore.Copy(attribute);
                if (saved.AttributeID <= 0)
                {
                    saved.AttributeID = _store.NextID(ProductServerStore.AttributeKind);
                }
                saved.Value = string.Empty;
                _store.Attributes[saved.AttributeID] = saved;
                foreach (var profile in _store.Profiles.Values)
                {
                    var index = profile.Attributes.FindIndex(a => a.AttributeID == saved.AttributeID);
                    if (index >= 0)
                    {
                        var copy = ProductServerStore.Copy(saved);
                        copy.OrderValue = profile.Attributes[index].OrderValue;
                        profile.Attributes[index] = copy;
                    }
                }
                return ProductServerStore.Copy(saved);
            }
        }

        /// <summary>
        /// Deletes the attribute and takes it out of every profile; false when there was none.
        /// </summary>
        public bool DocDeleteAttribute(long currentUserID, long attributeID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var found = _store.Attributes.Remove(attributeID);
                foreach (var profile in _store.Profiles.Values)
                {
                    found = profile.Attributes.RemoveAll(a => a.AttributeID == attributeID) > 0 || found;
                }
                return found;
            }
        }

        /// <summary>
        /// Deletes the profile; the items that had it are left without a profile. False when
        /// there was none.
        /// </summary>
        public bool DocDeleteProfile(long currentUserID, long profileID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                if (!_store.Profiles.Remove(profileID))
                {
                    return false;
                }
                foreach (var doc in _store.Docs.Values.Where(d => d.ProfileID == profileID))
                {
                    doc.ProfileID = -1;
                    doc.Profile = null;
                }
                return true;
            }
        }

        /// <summary>
        /// How many drawers, folders and files (not deleted) have the profile.
        /// </summary>
        public long DocGetItemsWithProfileCount(long currentUserID, long profileID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Docs.Values.LongCount(d => d.ProfileID == profileID && d.DateDeleted == default(DateTime));
            }
        }

        /// <summary>
        /// The attributes of the profile's definition; null when there is no such profile.
        /// </summary>
        public List<AldenoAttribute> GetProfileAttributesByID(long currentUserID, long profileID)
        {
            return GetProfile(currentUserID, profileID)?.Attributes;
        }

        #endregion

        #region Profile data

        /// <summary>
        /// Gives the item (docProfile.DocID) the profile with these values.
        /// </summary>
        public bool DocSaveProfileData(AldenoProfile docProfile, long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                if (!_store.Docs.TryGetValue(docProfile.DocID, out doc))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                doc.Profile = ProductServerStore.Copy(docProfile);
                doc.ProfileID = docProfile.ProfileID;
                return true;
            }
        }

        /// <summary>
        /// The profile data (as DocGetProfileData) of each of the items that has a profile.
        /// </summary>
        public List<AldenoProfile> DocGetProfileDataList(long currentUserID, List<long> docIDs)
        {
            return docIDs.Select(docID => DocGetProfileData(currentUserID, docID, 0)).Where(p => p.ProfileID > 0).ToList();
        }

        /// <summary>
        /// The item's value of the attribute (as DocGetProfileData); null when its profile has no
        /// such attribute.
        /// </summary>
        public AldenoAttribute DocGetAttributeByDocID(long currentUserID, long attributeID, long docID)
        {
            return DocGetProfileData(currentUserID, docID, 0).Attributes.Find(a => a.AttributeID == attributeID);
        }

        #endregion
    }
}
