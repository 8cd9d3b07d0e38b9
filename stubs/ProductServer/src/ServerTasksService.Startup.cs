// Stand-in for the product's own server (not in the tree, can't be had): the operations the main
// client calls between sign-in and its main window with the cabinets (the Windows sign-in, the
// cabinets' refresh, the template libraries its start looks at), on the in-memory store. Its client
// task loop's system messages are in the Settings group.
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

        #endregion
    }
}
