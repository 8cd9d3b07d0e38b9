using System;
using System.Collections.Generic;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Data;

namespace weldeRel.GUI.Client.Views
{
    /// <summary>
    /// A user's session on the server, as a grid row.
    /// </summary>
    public class UserSessionView
    {
        public UserSessionView(UserSession session)
        {
            Session = session;
        }

        public UserSession Session { get; private set; }

        public long UserId => Session.UserID;

        public string Name => Session.Name;

        public string IPAddress => Session.IPAddress;

        public string Application => Session.Application;

        public DateTime LastInteraction => Session.LastInteraction;
    }

    /// <summary>
    /// An audit log entry as a grid row, with the user's name looked up in the users given.
    /// </summary>
    public class AldenoAuditLogDataGridView
    {
        private readonly AldenoAuditLog _log;

        public AldenoAuditLogDataGridView(AldenoAuditLog log, List<AldenoUser> users)
        {
            _log = log;
            AldenoUser user = users != null ? users.Find(u => u.UserID == log.UserID) : null;
            UserName = user != null ? user.Name : string.Empty;
        }

        public AldenoAuditLog GetLog()
        {
            return _log;
        }

        public DateTime LogDate => _log.LogDate;

        public string UserName { get; private set; }

        public string IPAddress => _log.IPAddress;

        public string Detail => _log.Detail;
    }

    /// <summary>
    /// A file this client has checked out, as a grid row.
    /// </summary>
    public class AldenoCheckedOutFileDataGridView : AldenoDocDataGridView
    {
        public AldenoCheckedOutFileDataGridView(AldenoFileModel file)
            : base(file)
        {
        }

        public new AldenoFileModel GetDoc()
        {
            return (AldenoFileModel)base.GetDoc();
        }
    }

    /// <summary>
    /// A melrera (client portal) folder found for a destination search.
    /// </summary>
    public class MelreRaSearchResultView
    {
        public MelreRaSearchResultView(SdFolder folder)
        {
            Folder = folder;
        }

        public SdFolder Folder { get; private set; }

        public int FolderId => Folder.id;

        public string Name => Folder.name;
    }
}
