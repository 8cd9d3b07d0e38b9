// Stand-in for the product's own server (not in the tree, can't be had): the ServerTasks
// operations that the client jobs here call, each doing its work on the in-memory store. The
// other operations are in ServerTasksService.NotImplemented.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.ServerTask;
using weldeRel.Settings;

namespace ProductServer
{
    /// <summary>
    /// One instance serves every call. Calls run on the host's own threads, not through the
    /// synchronization context of the thread that opened it (a test runner's would hold them).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false,
        MaxItemsInObjectGraph = int.MaxValue)]
    public partial class ServerTasksService : ServerTasks
    {
        private readonly ProductServerStore _store;
        private readonly string _serverName;
        private readonly int _port;

        public ServerTasksService(ProductServerStore store, string serverName, int port)
        {
            _store = store;
            _serverName = serverName;
            _port = port;
        }

        #region Faults and sessions

        private static FaultException<AldenoServerError> Fault(AldenoServerError.ErrorCode code)
        {
            return new FaultException<AldenoServerError>(new AldenoServerError(code), new FaultReason(code.ToString()));
        }

        /// <summary>
        /// Every operation on the data needs a signed-in user.
        /// </summary>
        private void RequireSession(long currentUserID)
        {
            lock (_store.Lock)
            {
                if (!_store.Sessions.Exists(s => s.UserID == currentUserID))
                {
                    throw Fault(AldenoServerError.ErrorCode.UserNotAuthenticated);
                }
            }
        }

        private AldenoCabinet GetCabinet(long cabinetID)
        {
            AldenoCabinet cabinet;
            if (!_store.Cabinets.TryGetValue(cabinetID, out cabinet) || cabinet.DateDeleted != default(DateTime))
            {
                throw Fault(AldenoServerError.ErrorCode.CabinetNotFound);
            }
            return cabinet;
        }

        private static bool SameName(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A user's rights as the contract's flags, from the rights entries stored for him and for
        /// his groups (not deleted) together: any right one of them gives is his, and so is a
        /// restriction one sets (the contract's doc and system flags then read no other right).
        /// Root and the members of the Administrators group have every flag but the restriction.
        /// On a drawer, folder or file (its cabinetID given) an entry for UserID 0 stands for everyone
        /// with access to the cabinet: it joins them for a user who, or one of whose groups, has an
        /// entry in that cabinet's rights.
        /// </summary>
        private int RightsOf<T>(long userID, IEnumerable<T> entries, Func<T, long> holder, Func<T, int> flags, int restricted, long cabinetID = 0)
        {
            var user = _store.Users.ContainsKey(userID) ? _store.Users[userID] : new AldenoUser();
            var holders = user.Groups.Where(g => _store.Users.ContainsKey(g.UserID)).Select(g => _store.Users[g.UserID])
                .Where(g => g.IsGroup && g.DateDeleted == default(DateTime)).Concat(new[] { user }).ToList();
            if (holders.Exists(h => h.UserID == AldenoUser.UserID_Admin || (h.IsGroup && h.Name == "Administrators")))
            {
                return ~restricted;
            }
            List<AldenoCabinetPermissions> cabinet;
            var everyone = _store.CabinetPermissions.TryGetValue(cabinetID, out cabinet) && cabinet.Exists(c => holders.Exists(h => h.UserID == c.UserID));
            return (entries ?? new T[0]).Where(e => holders.Exists(h => h.UserID == holder(e)) || (everyone && holder(e) == 0)).Aggregate(0, (all, e) => all | flags(e));
        }

        #endregion

        #region Server and users

        /// <summary>
        /// The server settings as ServerSettings reads them: each value base64 encoded under its
        /// key number, the saved ones over the name and port. Licence keys are kept as saved,
        /// never made valid, so no licensed feature is on.
        /// </summary>
        public string ServerGetSettings(long currentUserID, int instancePort)
        {
            var values = new Dictionary<SettingsServer, string>
            {
                { SettingsServer.ServerName, _serverName },
                { SettingsServer.TCPListeningPort, instancePort.ToString() },
            };
            lock (_store.Lock)
            {
                foreach (var saved in _store.ServerSettingValues)
                {
                    values[saved.Key] = saved.Value;
                }
            }
            var settings = new XElement("Settings");
            foreach (var value in values)
            {
                settings.Add(new XElement("Setting", new XAttribute("e", ((int)value.Key).ToString()),
                    Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value.Value))));
            }
            return new XDocument(new XElement("ServerSettings", settings)).ToString();
        }

        /// <summary>
        /// Compares the hash the client sent with the stored one. A user already signed in to the
        /// application is refused unless the existing session is to be ended.
        /// </summary>
        public LogInResult UserLogIn(string userName, string pwdHash, bool isAutoLogin, bool killExistingSession, string applicationName)
        {
            lock (_store.Lock)
            {
                var user = _store.Users.Values.FirstOrDefault(u => !u.IsGroup && u.DateDeleted == default(DateTime) && SameName(u.Name, userName));
                if (user == null)
                {
                    return new LogInResult { Result = LogInResultStatus.InvalidUserName, UserID = -1 };
                }
                if (user.PasswordHash != pwdHash)
                {
                    return new LogInResult { Result = LogInResultStatus.InvalidPassword, UserID = -1 };
                }
                var existing = _store.Sessions.FindAll(s => s.UserID == user.UserID && s.ApplicationName == applicationName);
                if (existing.Count > 0)
                {
                    if (!killExistingSession)
                    {
                        return new LogInResult { Result = LogInResultStatus.UserAlreadyAuthenticated, UserID = user.UserID };
                    }
                    existing.ForEach(s => _store.Sessions.Remove(s));
                }
                _store.Sessions.Add(new UserSession { UserID = user.UserID, ApplicationName = applicationName, Started = DateTime.Now });
                return new LogInResult { Result = LogInResultStatus.OK, UserID = user.UserID };
            }
        }

        /// <summary>
        /// Ends the user's session of the application; false when there was none.
        /// </summary>
        public bool UserLogOut(long currentUserID, string applicationName)
        {
            lock (_store.Lock)
            {
                return _store.Sessions.RemoveAll(s => s.UserID == currentUserID && s.ApplicationName == applicationName) > 0;
            }
        }

        /// <summary>
        /// A user without the password hash, with his effective rights.
        /// </summary>
        public AldenoUser UserGet(long currentUserID, long userID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoUser user;
                if (!_store.Users.TryGetValue(userID, out user))
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                return UserOutput(user);
            }
        }

        public bool ServerTestConnection()
        {
            return true;
        }

        /// <summary>
        /// The server's version (the product's own) and who is signed in. No licence is held.
        /// </summary>
        public ServerAdminInfoResponse ServerGetAdminInfo()
        {
            lock (_store.Lock)
            {
                return new ServerAdminInfoResponse
                {
                    port = _port,
                    version = aldenoSettings.Version,
                    latestVersion = aldenoSettings.Version,
                    usersLoggedIn = _store.Sessions.Select(session => session.UserID).Distinct().Count(),
                    licenseValid = false
                };
            }
        }

        #endregion

        #region Cabinets

        /// <summary>
        /// The cabinets in the state asked for, by name, each with the user's rights on it.
        /// Rights are kept, not enforced.
        /// </summary>
        public AldenoCabinet[] CabinetGetList(long currentUserID, bool applyPermissions, GetCabinetsOption getOption)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Cabinets.Values
                    .Where(c => getOption == GetCabinetsOption.All || (getOption == GetCabinetsOption.Deleted) == (c.DateDeleted != default(DateTime)))
                    .OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(c => CabinetFor(c, currentUserID))
                    .ToArray();
            }
        }

        public List<AldenoCabinetPermissions> CabinetGetPermissions(long currentUserID, long cabinetID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetCabinet(cabinetID);
                List<AldenoCabinetPermissions> permissions;
                return _store.CabinetPermissions.TryGetValue(cabinetID, out permissions)
                    ? ProductServerStore.Copy(permissions) : new List<AldenoCabinetPermissions>();
            }
        }

        #endregion

        #region Drawers and folders

        private List<AldenoDrawer> DrawersOf(long cabinetID, string filterText)
        {
            GetCabinet(cabinetID);
            return _store.Docs.Values.OfType<AldenoDrawer>()
                .Where(d => d.CabinetID == cabinetID && d.DateDeleted == default(DateTime))
                .Where(d => string.IsNullOrEmpty(filterText) || d.DisplayName.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(d => d.DisplayName, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// A drawer, folder or file as the user sees it: with his rights on it, the cabinet-wide
        /// entry (UserID 0) among them if he has access to its cabinet.
        /// </summary>
        private T Output<T>(T doc, long userID) where T : AldenoDoc
        {
            var copy = ProductServerStore.Copy(doc);
            copy.Permissions = new AldenoDocPermissions(RightsOf(userID, doc.AllUserPermissions, p => p.UserID, p => (int)p.PermissionFlag, (int)AldenoDocPermission.Restricted, doc.CabinetID)) { UserID = userID };
            var directory = copy as AldenoDirectory;
            if (directory != null)
            {
                directory.HasChildren = _store.Docs.Values.Any(d => d.ParentID == doc.DocID && d.DateDeleted == default(DateTime));
                directory.HasSubFolders = _store.Docs.Values.Any(d => d.ParentID == doc.DocID && d is AldenoDirectory && d.DateDeleted == default(DateTime));
            }
            return copy;
        }

        public List<AldenoDrawer> DocGetAllDrawersByCabinet(long currentUserID, long cabinetID, string filterText, bool checkUserPermissions, bool limitResults)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return DrawersOf(cabinetID, filterText).ConvertAll(d => Output(d, currentUserID));
            }
        }

        /// <summary>
        /// limit drawers, starting with the drawer at position setOfDrawers.
        /// </summary>
        public List<AldenoDrawer> DocGetSetOfDrawersByCabinet(long currentUserID, long cabinetID, string filterText, bool checkUserPermissions, int setOfDrawers, int limit)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return DrawersOf(cabinetID, filterText).Skip(setOfDrawers).Take(limit).ToList().ConvertAll(d => Output(d, currentUserID));
            }
        }

        /// <summary>
        /// The drawer of that name (case ignored), or null.
        /// </summary>
        public AldenoDrawer DocGetDrawerByNameAndCabinetId(long currentUserID, string drawerName, long cabID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var drawer = DrawersOf(cabID, null).FirstOrDefault(d => SameName(d.DisplayName, drawerName));
                return drawer == null ? null : Output(drawer, currentUserID);
            }
        }

        /// <summary>
        /// The drawer of that ID, or null when there is none.
        /// </summary>
        public AldenoDrawer DocGetAldenoDrawer(long docID, long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                _store.Docs.TryGetValue(docID, out doc);
                var drawer = doc as AldenoDrawer;
                return drawer == null || drawer.DateDeleted != default(DateTime) ? null : Output(drawer, currentUserID);
            }
        }

        /// <summary>
        /// Saves a drawer or folder: a new one (DocID of 0 or less) gets an ID; names are unique
        /// among the drawers of a cabinet, or the children of a parent (case ignored).
        /// </summary>
        private T SaveDirectory<T>(long currentUserID, T doc) where T : AldenoDirectory
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetCabinet(doc.CabinetID);
                bool isDrawer = doc is AldenoDrawer;
                if (!isDrawer)
                {
                    AldenoDoc parent;
                    if (!_store.Docs.TryGetValue(doc.ParentID, out parent) || !(parent is AldenoDirectory) || parent.CabinetID != doc.CabinetID)
                    {
                        throw Fault(AldenoServerError.ErrorCode.ParentIdNotFound);
                    }
                }
                else
                {
                    doc.ParentID = -1;
                }
                if (string.IsNullOrWhiteSpace(doc.DisplayName))
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                bool duplicate = _store.Docs.Values.Any(d => d.DocID != doc.DocID && d.DateDeleted == default(DateTime) &&
                    d.CabinetID == doc.CabinetID && d.ParentID == doc.ParentID && (d is AldenoDirectory) &&
                    (d is AldenoDrawer) == isDrawer && SameName(d.DisplayName, doc.DisplayName));
                if (duplicate)
                {
                    throw Fault(AldenoServerError.ErrorCode.DuplicateName);
                }

                var saved = ProductServerStore.Copy(doc);
                AldenoDoc existing = null;
                if (saved.DocID > 0 && !_store.Docs.TryGetValue(saved.DocID, out existing))
                {
                    throw Fault(isDrawer ? AldenoServerError.ErrorCode.DrawerNoLongerExists : AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                if (existing == null)
                {
                    saved.DocID = _store.NextID(ProductServerStore.DocKind);
                    saved.DateCreated = DateTime.Now;
                    saved.CreatedByUserID = currentUserID;
                }
                else
                {
                    saved.DateCreated = existing.DateCreated;
                    saved.CreatedByUserID = existing.CreatedByUserID;
                }
                return Keep(saved, currentUserID);
            }
        }

        /// <summary>
        /// Keeps a saved drawer, folder or file record: it is marked modified by the user, its
        /// profile data is tied to it, and the copy handed back is the client's.
        /// </summary>
        private T Keep<T>(T saved, long currentUserID) where T : AldenoDoc
        {
            saved.DateModified = DateTime.Now;
            saved.ModifiedByUserID = currentUserID;
            if (saved.Profile != null)
            {
                saved.Profile.DocID = saved.DocID;
                saved.ProfileID = saved.Profile.ProfileID;
            }
            _store.Docs[saved.DocID] = saved;
            return Output(saved, currentUserID);
        }

        public AldenoDrawer DocSaveDrawerToDB(AldenoDrawer drawer, long currentUserID)
        {
            return SaveDirectory(currentUserID, drawer);
        }

        public AldenoDirectory DocSaveDirectoryToDB(long currentUserID, AldenoDirectory directory)
        {
            return SaveDirectory(currentUserID, directory);
        }

        /// <summary>
        /// The folders and the files directly under a drawer or folder, by name.
        /// </summary>
        public AldenoDirectoriesAndFiles DocGetChildrenByParent(long parentDocID, long currentUserID, bool applyPermissions)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var children = _store.Docs.Values.Where(d => d.ParentID == parentDocID && d.DateDeleted == default(DateTime))
                    .OrderBy(d => d.DisplayName, StringComparer.OrdinalIgnoreCase).ToList();
                var result = new AldenoDirectoriesAndFiles();
                result.Directories.AddRange(children.OfType<AldenoDirectory>().Select(d => Output(d, currentUserID)));
                result.Files.AddRange(children.OfType<AldenoFile>().Select(d => Output(d, currentUserID)));
                return result;
            }
        }

        public AldenoDirectory[] DocGetDirectoriesByParent(long parentDocID, long currentUserID)
        {
            return DocGetChildrenByParent(parentDocID, currentUserID, true).Directories.ToArray();
        }

        public AldenoFile[] DocGetFilesByParent(long parentDocID, long currentUserID)
        {
            return DocGetChildrenByParent(parentDocID, currentUserID, true).Files.ToArray();
        }

        public AldenoDoc DocGetAldenoDoc(long docID, long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                if (!_store.Docs.TryGetValue(docID, out doc) || doc.DateDeleted != default(DateTime))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                return Output(doc, currentUserID);
            }
        }

        /// <summary>
        /// The rights of every user and group on a drawer, folder or file.
        /// </summary>
        public AldenoDocPermissions[] DocGetPermissions(long currentUserID, long docID)
        {
            return DocGetAldenoDoc(docID, currentUserID).AllUserPermissions?.ToArray() ?? new AldenoDocPermissions[0];
        }

        public bool DocSavePermissions(long currentUserID, long docID, List<AldenoDocPermissions> permissions)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                if (!_store.Docs.TryGetValue(docID, out doc))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                doc.AllUserPermissions = ProductServerStore.Copy(permissions) ?? new List<AldenoDocPermissions>();
                return true;
            }
        }

        #endregion

        #region Files

        /// <summary>
        /// Stores a file's contents under its parent. A file of the same name there (or the one
        /// ExistingDocID names) is replaced (Overwrite), gets a new version (NewVersion, CheckIn,
        /// CheckInAsNewVersion), or the file is stored beside it under a free name (Rename);
        /// otherwise the store is refused.
        /// </summary>
        public AldenoFileMessage DocStoreFile(AldenoFileStream data)
        {
            RequireSession(data.UserID);
            var contents = new MemoryStream();
            if (data.Stream != null)
            {
                data.Stream.CopyTo(contents);
            }
            var file = data.File;
            lock (_store.Lock)
            {
                GetCabinet(file.CabinetID);
                AldenoDoc parent;
                if (!_store.Docs.TryGetValue(file.ParentID, out parent) || !(parent is AldenoDirectory) || parent.CabinetID != file.CabinetID)
                {
                    throw Fault(AldenoServerError.ErrorCode.ParentIdNotFound);
                }

                AldenoDoc existing = null;
                if (file.ExistingDocID > 0)
                {
                    _store.Docs.TryGetValue(file.ExistingDocID, out existing);
                }
                if (existing == null)
                {
                    existing = _store.Docs.Values.FirstOrDefault(d => d is AldenoFile && d.ParentID == file.ParentID &&
                        d.DateDeleted == default(DateTime) && SameName(d.DisplayName, file.DisplayName));
                }

                var version = new FileVersion { Contents = contents.ToArray(), DateStored = DateTime.Now, StoredByUserID = data.UserID };
                AldenoFile saved;
                if (existing != null && data.Action != ActionToExisting.Rename)
                {
                    var versions = _store.FileVersions[existing.DocID];
                    switch (data.Action)
                    {
                        case ActionToExisting.Overwrite:
                            version.Number = versions[versions.Count - 1].Number;
                            versions[versions.Count - 1] = version;
                            break;
                        case ActionToExisting.NewVersion:
                        case ActionToExisting.CheckIn:
                        case ActionToExisting.CheckInAsNewVersion:
                            version.Number = versions[versions.Count - 1].Number + 1;
                            versions.Add(version);
                            break;
                        case ActionToExisting.Append:
                        case ActionToExisting.Prepend:
                            throw new NotImplementedException();
                        default:
                            throw Fault(AldenoServerError.ErrorCode.FileAlreadyExists);
                    }
                    saved = (AldenoFile)existing;
                    CheckedIn(data.Action, saved.DocID, data.UserID);
                    if (file.Profile != null)
                    {
                        saved.Profile = ProductServerStore.Copy(file.Profile);
                        saved.Profile.DocID = saved.DocID;
                        saved.ProfileID = saved.Profile.ProfileID;
                    }
                }
                else
                {
                    saved = ProductServerStore.Copy(file);
                    if (existing != null)
                    {
                        saved.DisplayName = FreeName(file.ParentID, file.DisplayName);
                    }
                    saved.DocID = _store.NextID(ProductServerStore.DocKind);
                    saved.DocType = DocType.File;
                    saved.ExistingDocID = -1;
                    saved.DateCreated = DateTime.Now;
                    saved.CreatedByUserID = data.UserID;
                    if (saved.Profile != null)
                    {
                        saved.Profile.DocID = saved.DocID;
                        saved.ProfileID = saved.Profile.ProfileID;
                    }
                    version.Number = 1;
                    _store.FileVersions[saved.DocID] = new List<FileVersion> { version };
                    _store.Docs[saved.DocID] = saved;
                }
                saved.SizeInBytes = version.Contents.Length;
                saved.DateModified = DateTime.Now;
                saved.ModifiedByUserID = data.UserID;
                return new AldenoFileMessage { File = Output(saved, data.UserID), UserID = data.UserID };
            }
        }

        /// <summary>
        /// "name(1).ext", "name(2).ext" … : the first name no file under the parent has.
        /// </summary>
        private string FreeName(long parentID, string displayName)
        {
            var name = Path.GetFileNameWithoutExtension(displayName);
            var extension = Path.GetExtension(displayName);
            for (int i = 1; ; i++)
            {
                var candidate = string.Format("{0}({1}){2}", name, i, extension);
                if (!_store.Docs.Values.Any(d => d.ParentID == parentID && d.DateDeleted == default(DateTime) && SameName(d.DisplayName, candidate)))
                {
                    return candidate;
                }
            }
        }

        /// <summary>
        /// The latest version of a file's contents.
        /// </summary>
        public AldenoFileStream DocGetFile(AldenoFileMessage message)
        {
            RequireSession(message.UserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                if (message.File == null || !_store.Docs.TryGetValue(message.File.DocID, out doc) || !(doc is AldenoFile) || doc.DateDeleted != default(DateTime))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                HoldFile(doc.DocID, message.UserID);
                var versions = _store.FileVersions[doc.DocID];
                return new AldenoFileStream
                {
                    File = Output((AldenoFile)doc, message.UserID),
                    UserID = message.UserID,
                    Action = ActionToExisting.None,
                    Stream = new MemoryStream(versions[versions.Count - 1].Contents, false)
                };
            }
        }

        /// <summary>
        /// Queues a drawer, folder or file for the backup.
        /// </summary>
        public void BackupItem(long currentUserID, long docId, bool isNew)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                if (!_store.Docs.ContainsKey(docId))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                QueueForBackup(docId, isNew);
            }
        }

        #endregion

        #region Profiles

        public List<AldenoProfile> DocGetAllProfiles(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Profiles.Values.OrderBy(p => p.DisplayName, StringComparer.OrdinalIgnoreCase).Select(ProductServerStore.Copy).ToList();
            }
        }

        public AldenoProfile GetProfile(long currentUserID, long profileID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoProfile profile;
                return _store.Profiles.TryGetValue(profileID, out profile) ? ProductServerStore.Copy(profile) : null;
            }
        }

        /// <summary>
        /// The profile of that name (case ignored), or null.
        /// </summary>
        public AldenoProfile GetProfileByName(long currentUserID, string displayName)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return ProductServerStore.Copy(_store.Profiles.Values.FirstOrDefault(p => SameName(p.DisplayName, displayName)));
            }
        }

        /// <summary>
        /// Every attribute saved on its own or in a profile definition once (profiles may share
        /// one), by name.
        /// </summary>
        public AldenoAttribute[] DocGetAllAttributes(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Attributes.Values.Concat(_store.Profiles.Values.SelectMany(p => p.Attributes)).GroupBy(a => a.AttributeID).Select(g => g.First())
                    .OrderBy(a => a.DisplayName, StringComparer.OrdinalIgnoreCase).Select(ProductServerStore.Copy).ToArray();
            }
        }

        /// <summary>
        /// Adds or replaces a profile definition; profile names are unique (case ignored).
        /// </summary>
        public AldenoProfile DocSaveProfile(long currentUserID, AldenoProfile profile)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                if (_store.Profiles.Values.Any(p => p.ProfileID != profile.ProfileID && SameName(p.DisplayName, profile.DisplayName)))
                {
                    throw Fault(AldenoServerError.ErrorCode.DuplicateName);
                }
                if (profile.ProfileID > 0 && !_store.Profiles.ContainsKey(profile.ProfileID))
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                return _store.SaveProfile(profile);
            }
        }

        /// <summary>
        /// The doc's profile with every attribute of its definition and the doc's value of each
        /// (empty when it has none). A doc without a profile is shown with the profile
        /// backupProfileID names; without either, an empty profile.
        /// </summary>
        public AldenoProfile DocGetProfileData(long currentUserID, long docID, long backupProfileID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                AldenoDoc doc;
                if (!_store.Docs.TryGetValue(docID, out doc))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                AldenoProfile definition;
                if (!_store.Profiles.TryGetValue(doc.ProfileID, out definition) && !_store.Profiles.TryGetValue(backupProfileID, out definition))
                {
                    return new AldenoProfile { DocID = docID };
                }
                var profile = ProductServerStore.Copy(definition);
                profile.DocID = docID;
                var values = doc.Profile != null && doc.Profile.ProfileID == profile.ProfileID && doc.Profile.Attributes != null
                    ? doc.Profile.Attributes : new List<AldenoAttribute>();
                foreach (var attribute in profile.Attributes)
                {
                    var value = values.Find(a => a.AttributeID == attribute.AttributeID);
                    attribute.Value = value != null && value.Value != null ? value.Value : string.Empty;
                }
                return profile;
            }
        }

        #endregion
    }
}
