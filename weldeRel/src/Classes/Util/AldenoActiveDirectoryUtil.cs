/*
 * Reads users and groups from Active Directory through System.DirectoryServices. GetDomainEntry
 * turns a dotted domain name into an LDAP path and binds to it. GetGroups searches that entry for
 * groups and organizational units. GetUsers then searches the same entry for person accounts and
 * links each account's memberOf entries to the group list by name, so the groups must be loaded
 * first. GetUserByGuid does the same for a single account and loads the computer domain's groups
 * itself; property reads go through GetProperty, which yields the first value as text or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Text.RegularExpressions;
using weldeRel.Ext;
using weldeRel.Util;

namespace weldeRel.Classes.Util
{
    public static class AldenoActiveDirectoryUtil
    {
        /// <summary>
        /// gets the domains of the current forest
        /// </summary>
        /// <returns></returns>
        public static DomainCollection GetAvailableDomains()
        {
            return Forest.GetCurrentForest().Domains;
        }

        /// <summary>
        /// gets the DirectoryEntry from what is passed in
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="serverName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static DirectoryEntry GetDomainEntry(string domain, string serverName = "", string userName = "", string password = "", string ldapArgs = "")
        {
            // A dotted domain name becomes the LDAP path parts. For example, "corp.local" gives
            // "DC=corp,DC=local"; ldapArgs such as "OU=Sales" go in front of them.
            var parts = (new List<string>(domain.Split('.'))).ConvertAll(t => string.Format("DC={0}", t));
            // Commas at either end of ldapArgs are trimmed so the join adds no empty component;
            // "OU=Sales," and ",OU=Sales" both become "OU=Sales".
            if (!string.IsNullOrEmpty(ldapArgs))
                parts.Insert(0, ldapArgs.Trim(','));
            var domainName = string.Format("LDAP://{0}{1}", string.IsNullOrEmpty(serverName) ? string.Empty : serverName + "/", string.Join(",", parts));

            // Credentials are used only when both the user name and the password are given;
            // otherwise the entry binds as the current security context.
            return string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password) ? new DirectoryEntry(domainName) : new DirectoryEntry(domainName, userName, password);
        }

        /// <summary>
        /// gets the active directory groups in a list of type AldenoActiveDirectoryGroup
        /// </summary>
        /// <param name="domainDirectory"></param>
        /// <returns></returns>
        public static List<AldenoActiveDirectoryGroup> GetGroups(DirectoryEntry domainDirectory)
        {
            var groups = new List<AldenoActiveDirectoryGroup>();
            using (var searcher = new DirectorySearcher(domainDirectory))
            {
                // A size limit of zero with a non-zero page size makes FindAll page through every
                // match instead of stopping at the server's per-query limit.
                searcher.SizeLimit = 0;
                searcher.PageSize = 1000;
                // Organizational units come back alongside groups; they carry no cn, which is why
                // the name falls back to ou below.
                searcher.Filter = "(|(objectClass=Group)(objectClass=organizationalUnit))";
                foreach (SearchResult result in searcher.FindAll())
                {
                    var admindescription = GetProperty(result, "admindescription");
                    var groupName = GetProperty(result, "cn");
                    if (string.IsNullOrWhiteSpace(groupName))
                    {
                        groupName = GetProperty(result, "ou");
                    }
                    // Entries whose admindescription is exactly "HIDDEN" are left out, as are
                    // entries that have neither a cn nor an ou.
                    if (admindescription != "HIDDEN" && !string.IsNullOrWhiteSpace(groupName))
                    {
                        // objectguid comes back as a 16-byte array and is read as a Guid, but the
                        // user lookups in this class match groups by Name, not by this Guid.
                        groups.Add(new AldenoActiveDirectoryGroup(
                            groupName,
                            new Guid(result.Properties["objectguid"][0] as byte[]))
                        {
                            Description = GetProperty(result, "description")
                        });
                    }
                }
            }

            return groups;
        }

        /// <summary>
        /// gets the active directory users in a list of type AldenoActiveDirectoryUser
        /// </summary>
        /// <param name="domainDirectory"></param>
        /// <param name="groups"></param>
        /// <returns></returns>
        public static List<AldenoActiveDirectoryUser> GetUsers(DirectoryEntry domainDirectory, List<AldenoActiveDirectoryGroup> groups)
        {
            // Memberships are linked to objects from the given group list, so a group missing from
            // that list does not appear in a user's Memberships.
            var users = new List<AldenoActiveDirectoryUser>();
            using (var searcher = new DirectorySearcher(domainDirectory))
            {
                searcher.SizeLimit = 0;
                searcher.PageSize = 1000;
                // objectClass=User also matches computer accounts, which is why the objectcategory
                // check below keeps only entries whose category contains CN=Person.
                searcher.Filter = "(objectClass=User)";
                foreach (SearchResult result in searcher.FindAll())
                {
                    var category = GetProperty(result, "objectcategory");
                    var logonName = GetProperty(result, "userprincipalname");
                    // The logon name prefers the user principal name and falls back to the SAM
                    // account name; an account with neither is skipped.
                    if (string.IsNullOrEmpty(logonName))
                    {
                        logonName = GetProperty(result, "samaccountname");
                    }
                    if (category.Contains("CN=Person") && !string.IsNullOrEmpty(logonName))
                    {
                        var memberships = new List<AldenoActiveDirectoryGroup>();
                        for (var i = 0; i < result.Properties["memberOf"].Count; i++)
                        {
                            // The pattern captures only the leading CN=... of the DN, the group's own name.
                            // Names with characters outside letters, space, _ and - are not
                            // matched.
                            var match = Regex.Match(result.Properties["memberOf"][i] as string, @"^CN=(?<name>[A-Za-z _-]+),");
                            if (match.Success && match.Groups.Count > 0)
                            {
                                foreach (Capture cap in match.Groups["name"].Captures)
                                {
                                    string groupName = cap.Value;
                                    if (!string.IsNullOrEmpty(groupName))
                                    {
                                        // Find returns the first group whose Name equals the
                                        // captured text, compared case-sensitively, so with
                                        // duplicate names the first one loaded wins and an OU with
                                        // that name can match too.
                                        AldenoActiveDirectoryGroup group = groups.Find(delegate(AldenoActiveDirectoryGroup g)
                                        {
                                            return g.Name == groupName;
                                        });
                                        if (group != null)
                                        {
                                            memberships.Add(group);
                                        }
                                    }
                                }
                            }
                        }

                        // The display name is cn, or empty if absent; objectguid must be present,
                        // because the Guid constructor needs its 16-byte array.
                        users.Add(new AldenoActiveDirectoryUser(
                            GetProperty(result, "cn"),
                            new Guid(result.Properties["objectguid"][0] as byte[]))
                        {
                            Email = GetProperty(result, "mail"),
                            LogonName = logonName,
                            Description = GetProperty(result, "description"),
                            Memberships = memberships
                        });
                    }
                }
            }
            return users;
        }

        public static AldenoActiveDirectoryUser GetUserByGuid(string userGuid)
        {
            // The result stays null when the computer has no domain, when the entry is not a
            // person or has no user principal name, or when any step throws.
            AldenoActiveDirectoryUser retVal = null;

            var groups = new List<AldenoActiveDirectoryGroup>();
            try
            {
                var computerDomain = Domain.GetComputerDomain();
                if (null != computerDomain)
                {
                    // Every call loads all groups of the computer's domain so that memberships can
                    // be matched by name.
                    groups = GetGroups(AldenoActiveDirectoryUtil.GetDomainEntry(computerDomain.Name, "", "", ""));
                    // Binding by <GUID=...> finds the object without a search; userGuid is
                    // inserted into the path as given.
                    var searchResult = new DirectoryEntry(string.Format("LDAP://<GUID={0}>", userGuid));

                    var category = GetProperty(searchResult, "objectcategory");
                    var logonName = GetProperty(searchResult, "userprincipalname");
                    // Here the category must start with CN=Person, and only the user principal
                    // name counts as the logon name, with no SAM account name fallback.
                    if (category.StartsWith("CN=Person") && !string.IsNullOrEmpty(logonName))
                    {
                        var memberships = new List<AldenoActiveDirectoryGroup>();
                        for (var i = 0; i < searchResult.Properties["memberOf"].Count; i++)
                        {
                            // The pattern is not anchored and allows only letters and spaces, so
                            // Match takes the first CN= component made of such characters followed
                            // by a comma. For example, "CN=Sales Team,OU=Staff,DC=corp" gives
                            // "Sales Team".
                            var match = Regex.Match(searchResult.Properties["memberOf"][i] as string, @"CN=(?<name>[A-Za-z ]+),");
                            if (match.Success && match.Groups.Count > 0)
                            {
                                string groupName = match.Groups["name"].Value;
                                if (!string.IsNullOrEmpty(groupName))
                                {
                                    AldenoActiveDirectoryGroup group = groups.Find(delegate(AldenoActiveDirectoryGroup g)
                                    {
                                        return g.Name == groupName;
                                    });
                                    if (group != null)
                                    {
                                        memberships.Add(group);
                                    }
                                }
                            }
                        }

                        retVal = new AldenoActiveDirectoryUser(
                            GetProperty(searchResult, "cn"),
                            new Guid(searchResult.Properties["objectguid"][0] as byte[]))
                        {
                            Email = GetProperty(searchResult, "mail"),
                            LogonName = logonName,
                            Description = GetProperty(searchResult, "description"),
                            Memberships = memberships
                    };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from binding, searching or reading is logged here and leaves the
                // result null.
                DebugLogger.WriteExceptionWithComments(ex, "Attempting to import user from Active Directories by Guid");
            }

            return retVal;
        }

        /// <summary>
        /// Returns the first value of the named property as text, or an empty string when the
        /// result lacks it; any value after the first is ignored.
        /// </summary>
        private static string GetProperty(SearchResult searchResult, string PropertyName)
        {
            if (searchResult.Properties.Contains(PropertyName))
            {
                return searchResult.Properties[PropertyName][0].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Works the same way for a bound DirectoryEntry; reading Properties loads the entry from
        /// the directory, so a path that cannot be bound fails here.
        /// </summary>
        private static string GetProperty(DirectoryEntry dirEntry, string PropertyName)
        {
            if (dirEntry.Properties.Contains(PropertyName))
            {
                return dirEntry.Properties[PropertyName][0].ToString();
            }
            return string.Empty;
        }
    }
}
