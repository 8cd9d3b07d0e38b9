// Stand-in for the product's own server (not in the tree, can't be had): the ServerTasks
// operations of searching, saved searches and the audit log that the client jobs here call, each
// doing its work on the in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using weldeRel.Data;
using weldeRel.Data.Profiling;

namespace ProductServer
{
    /// <summary>
    /// A search a user saved, kept as its XML (AldenoSearch.ToXML).
    /// </summary>
    public class SavedSearch
    {
        public long SearchID { get; set; }
        public long UserID { get; set; }
        public string SearchXML { get; set; }
    }

    public partial class ServerTasksService
    {
        #region Search

        /// <summary>
        /// Every profile definition as a search profile, its attributes without values.
        /// </summary>
        public AldenoSearchProfile[] SearchGetAllProfiles(long currentUserID)
        {
            return DocGetAllProfiles(currentUserID)
                .Select(p => new AldenoSearchProfile { ProfileID = p.ProfileID, DisplayName = p.DisplayName, Attributes = p.Attributes })
                .ToArray();
        }

        /// <summary>
        /// "All Profiles" (ProfileID 0): every attribute of every profile, searched in any profile.
        /// </summary>
        public AldenoSearchProfile SearchGetAllAttributesInProfile(long currentUserID)
        {
            return new AldenoSearchProfile { ProfileID = 0, DisplayName = "All Profiles", Attributes = DocGetAllAttributes(currentUserID).ToList() };
        }

        /// <summary>
        /// The drawers, folders and files that meet every criterion the search sets, by name. Texts
        /// and attribute values match where they occur in the name, the contents (as UTF-8) or the
        /// profile value, case ignored; no kind ticked means every kind; the end date includes its day.
        /// </summary>
        public AldenoDirectoriesAndFiles Search(long currentUserID, AldenoSearch search, SearchTypes searchType, bool ignoreAttributes)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var result = new AldenoDirectoriesAndFiles();
                foreach (var doc in _store.Docs.Values.Where(d => d.DateDeleted == default(DateTime) && Found(d, search, ignoreAttributes))
                    .OrderBy(d => d.DisplayName, StringComparer.OrdinalIgnoreCase))
                {
                    if (doc is AldenoDrawer)
                    {
                        result.Drawers.Add(Output((AldenoDrawer)doc, currentUserID));
                    }
                    else if (doc is AldenoDirectory)
                    {
                        result.Directories.Add(Output((AldenoDirectory)doc, currentUserID));
                    }
                    else if (doc is AldenoFile)
                    {
                        result.Files.Add(Output((AldenoFile)doc, currentUserID));
                    }
                }
                return result;
            }
        }

        private bool Found(AldenoDoc doc, AldenoSearch search, bool ignoreAttributes)
        {
            if ((search.IncludeDrawers || search.IncludeFolders || search.IncludeFiles) &&
                !(doc is AldenoDrawer ? search.IncludeDrawers : doc is AldenoDirectory ? search.IncludeFolders : search.IncludeFiles))
            {
                return false;
            }
            var date = search.DateTypeID == (long)DateType.Modified ? doc.DateModified : doc.DateCreated;
            if (!search.AllDates && (date < search.StartDate.Date || date >= search.EndDate.Date.AddDays(1)))
            {
                return false;
            }
            if ((search.CabinetIDs != null && search.CabinetIDs.Count > 0 && !search.CabinetIDs.Contains(doc.CabinetID)) ||
                (search.CabinetID > 0 && doc.CabinetID != search.CabinetID) || (search.DocID > 0 && !IsUnder(doc, search.DocID)))
            {
                return false;
            }
            var user = search.UserTypeID == (long)UserType.Modified ? doc.ModifiedByUserID : doc.CreatedByUserID;
            if (search.UserIDs != null && search.UserIDs.Count > 0 && !search.UserIDs.Contains(user))
            {
                return false;
            }
            var values = doc.Profile != null && doc.Profile.Attributes != null ? doc.Profile.Attributes : new List<AldenoAttribute>();
            if (!Has(doc.DisplayName, search.TextInName) || !Has(Contents(doc), search.TextInFiles) ||
                !(Has(doc.DisplayName, search.TextInAll) || Has(Contents(doc), search.TextInAll) || values.Any(v => Has(v.Value, search.TextInAll))))
            {
                return false;
            }
            if (ignoreAttributes || search.Profile == null)
            {
                return true;
            }
            if (search.Profile.ProfileID > 0 && doc.ProfileID != search.Profile.ProfileID)
            {
                return false;
            }
            return (search.Profile.Attributes ?? new List<AldenoAttribute>()).All(a =>
                string.IsNullOrWhiteSpace(a.Value) || values.Any(v => v.AttributeID == a.AttributeID && Has(v.Value, a.Value)));
        }

        /// <summary>
        /// True when there is no text to look for, or value holds it (case ignored).
        /// </summary>
        private static bool Has(string value, string text)
        {
            return string.IsNullOrWhiteSpace(text) || (value != null && value.IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private string Contents(AldenoDoc doc)
        {
            List<FileVersion> versions;
            return doc is AldenoFile && _store.FileVersions.TryGetValue(doc.DocID, out versions)
                ? Encoding.UTF8.GetString(versions[versions.Count - 1].Contents) : null;
        }

        #endregion

        #region Saved searches

        /// <summary>
        /// Stores the search as its XML for the user (a new one when it has no SearchID yet) and
        /// returns it as read back from that XML.
        /// </summary>
        public AldenoSearch UserSaveSearch(long currentUserID, AldenoSearch search)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var saved = _store.SavedSearches.Find(s => s.SearchID == search.SearchID && s.UserID == currentUserID);
                if (saved == null)
                {
                    saved = new SavedSearch { SearchID = _store.NextID(ProductServerStore.SearchKind), UserID = currentUserID };
                    _store.SavedSearches.Add(saved);
                }
                saved.SearchXML = search.ToXML();
                return new AldenoSearch(saved.SearchXML, saved.SearchID);
            }
        }

        public void UserDeleteSearch(long currentUserID, long searchID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.SavedSearches.RemoveAll(s => s.SearchID == searchID && s.UserID == currentUserID);
            }
        }

        public List<AldenoSearch> UserGetSearches(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.SavedSearches.Where(s => s.UserID == currentUserID).Select(s => new AldenoSearch(s.SearchXML, s.SearchID)).ToList();
            }
        }

        #endregion

        #region Audit log

        public bool AuditAddLog(long currentUserID, AldenoAuditLogItem item, AldenoAuditLogAction action, string detail)
        {
            return AuditAddDocLog(currentUserID, 0, 0, item, action, detail);
        }

        /// <summary>
        /// Every action is logged, under the item's value plus the action's.
        /// </summary>
        public bool AuditAddDocLog(long currentUserID, long docID, long cabinetID, AldenoAuditLogItem item, AldenoAuditLogAction action, string detail)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.AuditLogs.Add(new AldenoAuditLog
                {
                    LogID = _store.NextID(ProductServerStore.AuditLogKind),
                    LogDate = DateTime.Now,
                    UserID = currentUserID,
                    ItemActionValue = (long)item + (long)action,
                    DocID = docID,
                    CabinetID = cabinetID,
                    Detail = detail
                });
                return true;
            }
        }

        #endregion
    }
}
