// Stand-in for the product's own server (not in the tree, can't be had): the ServerTasks
// operations of the administrator's jobs (cabinets and their rights, users and groups, sessions)
// and of the user's own settings, each doing its work on the in-memory store. Rights are kept,
// not enforced, as in ServerTasksService.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Settings;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        #region Cabinets

        /// <summary>
        /// Adds (CabinetID of 0 or less) or replaces a cabinet; names are unique among the cabinets
        /// not deleted (case ignored).
        /// </summary>
        public AldenoCabinet CabinetSaveToDB(long currentUserID, AldenoCabinet cabinet)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                if (string.IsNullOrWhiteSpace(cabinet.Name))
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                if (_store.Cabinets.Values.Any(c => c.CabinetID != cabinet.CabinetID && c.DateDeleted == default(DateTime) && SameName(c.Name, cabinet.Name)))
                {
                    throw Fault(AldenoServerError.ErrorCode.DuplicateName);
                }
                var saved = ProductServerStore.Copy(cabinet);
                if (saved.CabinetID <= 0)
                {
                    saved.CabinetID = _store.NextID(ProductServerStore.CabinetKind);
                }
                else
                {
                    var existing = GetCabinet(saved.CabinetID);
                    saved.DateDeleted = existing.DateDeleted;
                    saved.DeletedByUserID = existing.DeletedByUserID;
                }
                saved.Permissions = null;
                _store.Cabinets[saved.CabinetID] = saved;
                return CabinetFor(saved, currentUserID);
            }
        }

        /// <summary>
        /// The folder a cabinet saved without a path is kept in: none, as the stand-in keeps its
        /// files in memory.
        /// </summary>
        public string CabinetGetPathWhenEmpty(long currentUserID)
        {
            RequireSession(currentUserID);
            return string.Empty;
        }

        /// <summary>
        /// A cabinet as its user sees it: with the user's rights on it.
        /// </summary>
        private AldenoCabinet CabinetFor(AldenoCabinet stored, long currentUserID)
        {
            var cabinet = ProductServerStore.Copy(stored);
            List<AldenoCabinetPermissions> permissions;
            _store.CabinetPermissions.TryGetValue(stored.CabinetID, out permissions);
            cabinet.Permissions = new AldenoCabinetPermissions(
                RightsOf(currentUserID, permissions, p => p.UserID, p => (int)p.PermissionFlag, (int)AldenoDocPermission.Restricted),
                RightsOf(currentUserID, permissions, p => p.UserID, p => (int)p.CabinetPermissionFlag, (int)AldenoCabinetPermission.Restricted)) { UserID = currentUserID };
            cabinet.HasChildren = _store.Docs.Values.Any(d => d is AldenoDrawer && d.CabinetID == stored.CabinetID && d.DateDeleted == default(DateTime));
            return cabinet;
        }

        /// <summary>
        /// Marks the cabinet deleted; it is kept, with its drawers, until it is restored or purged.
        /// </summary>
        public bool CabinetDelete(long currentUserID, AldenoCabinet cabinet)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var stored = GetCabinet(cabinet.CabinetID);
                stored.DateDeleted = DateTime.Now;
                stored.DeletedByUserID = currentUserID;
                return true;
            }
        }

        public AldenoCabinet CabinetRetrieve(long cabinetID, long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return CabinetFor(GetCabinet(cabinetID), currentUserID);
            }
        }

        /// <summary>
        /// Replaces the rights of every user and group on the cabinet.
        /// </summary>
        public bool CabinetSavePermissions(long currentUserID, long cabinetID, List<AldenoCabinetPermissions> permissions)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetCabinet(cabinetID);
                _store.CabinetPermissions[cabinetID] = ProductServerStore.Copy(permissions) ?? new List<AldenoCabinetPermissions>();
                return true;
            }
        }

        public List<AldenoCabinet> CabinetGetDeleted(long currentUserID)
        {
            return CabinetGetList(currentUserID, false, GetCabinetsOption.Deleted).ToList();
        }

        private AldenoCabinet GetDeletedCabinet(long cabinetID)
        {
            AldenoCabinet cabinet;
            if (!_store.Cabinets.TryGetValue(cabinetID, out cabinet) || cabinet.DateDeleted == default(DateTime))
            {
                throw Fault(AldenoServerError.ErrorCode.CabinetNotFound);
            }
            return cabinet;
        }

        public bool CabinetBatchRestore(long currentUserID, List<long> cabIDs)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                foreach (var cabinet in cabIDs.Select(GetDeletedCabinet).ToList())
                {
                    cabinet.DateDeleted = default(DateTime);
                    cabinet.DeletedByUserID = 0;
                }
                return true;
            }
        }

        /// <summary>
        /// Removes deleted cabinets for good, with their drawers, folders, files and rights.
        /// </summary>
        public bool CabinetBatchPurge(long currentUserID, List<long> cabIDs)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                foreach (var cabinet in cabIDs.Select(GetDeletedCabinet).ToList())
                {
                    Purge(_store.Docs.Values.Where(d => d.CabinetID == cabinet.CabinetID).Select(d => d.DocID).ToList());
                    _store.CabinetPermissions.Remove(cabinet.CabinetID);
                    _store.Cabinets.Remove(cabinet.CabinetID);
                }
                return true;
            }
        }

        #endregion

        #region Users and groups

        /// <summary>
        /// A user or group as the client receives it: without the password hash, with the
        /// effective rights given it and its groups.
        /// </summary>
        private AldenoUser UserOutput(AldenoUser user)
        {
            var copy = ProductServerStore.Copy(user);
            copy.PasswordHash = null;
            copy.EffectivePermissions = new AldenoSystemPermissions(RightsOf(user.UserID, _store.Users.Values, u => u.UserID,
                u => (int)(u.Permissions?.PermissionFlag ?? AldenoSystemPermission.None), (int)AldenoSystemPermission.Restricted)) { UserID = user.UserID };
            return copy;
        }

        private AldenoUser GetUser(long userID)
        {
            AldenoUser user;
            if (!_store.Users.TryGetValue(userID, out user) || user.DateDeleted != default(DateTime))
            {
                throw Fault(AldenoServerError.ErrorCode.GenericError);
            }
            return user;
        }

        /// <summary>
        /// Users, groups or both, by name; deleted ones only when asked for.
        /// </summary>
        public AldenoUser[] UserGetList(long currentUserID, GetUserOptions getOptions, bool includeDeleted)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Users.Values
                    .Where(u => getOptions == GetUserOptions.Both || (getOptions == GetUserOptions.OnlyGroups) == u.IsGroup)
                    .Where(u => includeDeleted || u.DateDeleted == default(DateTime))
                    .OrderBy(u => u.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(UserOutput).ToArray();
            }
        }

        /// <summary>
        /// The groups (not deleted) the user is a member of.
        /// </summary>
        public AldenoUser[] UserGetUsersGroups(long currentUserID, long userID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return GetUser(userID).Groups
                    .Select(g => _store.Users.ContainsKey(g.UserID) ? _store.Users[g.UserID] : null)
                    .Where(g => g != null && g.IsGroup && g.DateDeleted == default(DateTime))
                    .Select(UserOutput).ToArray();
            }
        }

        /// <summary>
        /// The users (not deleted) who are members of the group.
        /// </summary>
        public AldenoUser[] UserGetGroupsUsers(long currentUserID, long groupID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetUser(groupID);
                return _store.Users.Values
                    .Where(u => !u.IsGroup && u.DateDeleted == default(DateTime) && u.Groups.Exists(g => g.UserID == groupID))
                    .OrderBy(u => u.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(UserOutput).ToArray();
            }
        }

        /// <summary>
        /// Adds (UserID of 0 or less) or replaces a user or group; names are unique among the users
        /// and groups not deleted (case ignored). Without a password hash the stored one is kept.
        /// </summary>
        public AldenoUser UserSaveToDB(long currentUserID, AldenoUser user)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                if (string.IsNullOrWhiteSpace(user.Name))
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                if (_store.Users.Values.Any(u => u.UserID != user.UserID && u.DateDeleted == default(DateTime) && SameName(u.Name, user.Name)))
                {
                    throw Fault(AldenoServerError.ErrorCode.DuplicateName);
                }
                var saved = ProductServerStore.Copy(user);
                if (saved.UserID <= 0)
                {
                    saved.UserID = _store.NextID(ProductServerStore.UserKind);
                }
                else
                {
                    var existing = GetUser(saved.UserID);
                    if (saved.PasswordHash == null)
                    {
                        saved.PasswordHash = existing.PasswordHash;
                    }
                }
                if (saved.Permissions != null)
                {
                    saved.Permissions.UserID = saved.UserID;
                }
                _store.Users[saved.UserID] = saved;
                return UserOutput(saved);
            }
        }

        /// <summary>
        /// Marks a user or group deleted and ends the user's sessions. The root user and "x-Link"
        /// are not deleted (false).
        /// </summary>
        public bool UserDelete(long currentUserID, AldenoUser user)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var stored = GetUser(user.UserID);
                if (stored.IsProtectedUser)
                {
                    return false;
                }
                stored.DateDeleted = DateTime.Now;
                stored.DeletedByUserID = currentUserID;
                _store.Sessions.RemoveAll(s => s.UserID == stored.UserID);
                return true;
            }
        }

        /// <summary>
        /// The users and groups that have rights on the cabinet.
        /// </summary>
        public AldenoUser[] UserGetListForCabinet(long currentUserID, long cabinetID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetCabinet(cabinetID);
                List<AldenoCabinetPermissions> permissions;
                if (!_store.CabinetPermissions.TryGetValue(cabinetID, out permissions))
                {
                    return new AldenoUser[0];
                }
                return _store.Users.Values
                    .Where(u => u.DateDeleted == default(DateTime) && permissions.Exists(p => p.UserID == u.UserID))
                    .OrderBy(u => u.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(UserOutput).ToArray();
            }
        }

        /// <summary>
        /// Changes the signed-in user's password when the old hash is the stored one.
        /// </summary>
        public bool UserChangePassword(long currentUserID, string oldPasswordHash, string newPasswordHash)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var user = GetUser(currentUserID);
                if (user.PasswordHash != oldPasswordHash)
                {
                    throw Fault(AldenoServerError.ErrorCode.OldPasswordInvalid);
                }
                user.PasswordHash = newPasswordHash;
                return true;
            }
        }

        /// <summary>
        /// Every signed-in user's session of each application. The stand-in keeps no addresses.
        /// </summary>
        public List<weldeRel.Data.UserSession> UserGetUserSessions(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Sessions.Select(s => new weldeRel.Data.UserSession(UserOutput(_store.Users[s.UserID]), _port)
                {
                    Application = s.ApplicationName,
                    LastInteraction = s.Started
                }).ToList();
            }
        }

        /// <summary>
        /// Ends each given user's session of the given application.
        /// </summary>
        public void UserTerminateSessions(long currentUserID, List<weldeRel.Data.UserSession> sessionList)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                foreach (var session in sessionList)
                {
                    _store.Sessions.RemoveAll(s => s.UserID == session.UserID && s.ApplicationName == session.Application);
                }
            }
        }

        #endregion

        #region The user's own settings

        /// <summary>
        /// The settings the user saved last; none for a user who never saved any.
        /// </summary>
        public Dictionary<SettingsUser, string> UserGetSettings(long currentUserID, long userID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                Dictionary<SettingsUser, string> settings;
                return _store.UserSettings.TryGetValue(userID, out settings)
                    ? new Dictionary<SettingsUser, string>(settings) : new Dictionary<SettingsUser, string>();
            }
        }

        /// <summary>
        /// Replaces the signed-in user's settings.
        /// </summary>
        public bool UserSaveSettings(long currentUserID, Dictionary<SettingsUser, string> settings)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.UserSettings[currentUserID] = new Dictionary<SettingsUser, string>(settings);
                return true;
            }
        }

        public void UserSaveProperties(long currentUserID, long userID, string propertiesXml)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetUser(userID).PropertiesXml = propertiesXml;
            }
        }

        #endregion
    }
}
