// Stand-in for the product's own server (not in the tree, can't be had): the file sessions, the
// files signed-in users got through DocGetFile (a check-out downloads through it) and hold until
// they check them in or an administrator releases them, on the in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Commands;
using weldeRel.Data;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        #region File sessions

        /// <summary>
        /// DocGetFile: the user holds the file from now on, once, with the application of the
        /// user's session. Called under the lock.
        /// </summary>
        private void HoldFile(long docID, long userID)
        {
            if (_store.FileSessions.Exists(s => s.DocID == docID && s.User.UserID == userID))
            {
                return;
            }
            var session = _store.Sessions.First(s => s.UserID == userID);
            _store.FileSessions.Add(new FileSession(docID, new weldeRel.Data.UserSession(UserOutput(_store.Users[userID]), _port)
            {
                Application = session.ApplicationName,
                LastInteraction = DateTime.Now
            }));
        }

        /// <summary>
        /// DocStoreFile: a check-in ends the user's session of the file. Called under the lock.
        /// </summary>
        private void CheckedIn(ActionToExisting action, long docID, long userID)
        {
            if (action == ActionToExisting.CheckIn || action == ActionToExisting.CheckInAsNewVersion)
            {
                _store.FileSessions.RemoveAll(s => s.DocID == docID && s.User.UserID == userID);
            }
        }

        /// <summary>
        /// Every file session, each with the user session that holds the file. The stand-in keeps
        /// no addresses.
        /// </summary>
        public List<FileSession> DocGetFileSessions(long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.FileSessions.Select(ProductServerStore.Copy).ToList();
            }
        }

        /// <summary>
        /// Ends every session of the file; false when there was none.
        /// </summary>
        public bool DocReleaseFileByDocID(long currentUserID, long docID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.FileSessions.RemoveAll(s => s.DocID == docID) > 0;
            }
        }

        /// <summary>
        /// Ends every file session of the user of that name (case ignored); false when there was
        /// none.
        /// </summary>
        public bool DocReleaseFilesByUserSession(long currentUserID, string userName)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.FileSessions.RemoveAll(s => SameName(s.User.Name, userName)) > 0;
            }
        }

        #endregion
    }
}
