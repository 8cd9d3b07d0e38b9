// Stand-in for the product's own server (not in the tree, can't be had): the operations the main
// client calls between sign-in and its main window with the cabinets (the Windows sign-in, the
// cabinets' refresh, the template libraries its start looks at) and in its client task loop (the
// system messages, and their deletion when dismissed), on the in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.FolderTemplates;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        #region Startup

        /// <summary>
        /// Signing in with a Windows account is refused: it needs the Active Directory feature,
        /// which no key enables here, and the authentication mode the server keeps is the default,
        /// its own user names only.
        /// </summary>
        public LogInResult UserLogInWindows(string userGuid, string applicationName)
        {
            return new LogInResult { Result = LogInResultStatus.LoginMethodDisabled, UserID = -1 };
        }

        /// <summary>
        /// The cabinets of those IDs, each as CabinetRetrieve gives it; an ID of no cabinet (or a
        /// deleted one) is left out.
        /// </summary>
        public List<AldenoCabinet> CabinetsRetrieve(long currentUserID, List<long> cabinetIDs)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return cabinetIDs.Where(id => _store.Cabinets.ContainsKey(id) && _store.Cabinets[id].DateDeleted == default(DateTime))
                    .Select(id => CabinetFor(_store.Cabinets[id], currentUserID)).ToList();
            }
        }

        /// <summary>
        /// The libraries of folder templates, by name; the inactive ones only when asked for.
        /// </summary>
        public List<TemplateLibrary> TemplateLibraryGetLibraryList(long currentUserID, bool IncludeInactive)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.TemplateLibraries.Where(l => IncludeInactive || l.Active)
                    .OrderBy(l => l.Name, StringComparer.OrdinalIgnoreCase).Select(ProductServerStore.Copy).ToList();
            }
        }

        /// <summary>
        /// The messages kept for the user, oldest first. They stay until deleted; the client shows
        /// each MessageID once.
        /// </summary>
        public List<AldenoSystemMessage> UserGetSystemMessages(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.SystemMessages.Where(m => m.UserId == currentUserID).Select(ProductServerStore.Copy).ToList();
            }
        }

        /// <summary>
        /// Deletes the user's message of that ID (the client does when the user dismisses it).
        /// </summary>
        public void UserDeleteSystemMessage(long currentUserID, long messageId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.SystemMessages.RemoveAll(m => m.UserId == currentUserID && m.MessageID == messageId);
            }
        }

        #endregion
    }
}
