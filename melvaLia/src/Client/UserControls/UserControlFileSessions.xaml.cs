using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Lists the file sessions (checked-out files) the server holds and lets an administrator
    /// release them (DocGetFileSessions / DocReleaseFileByDocID).
    /// </summary>
    public partial class UserControlFileSessions : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// One grid row: the session plus the file's logical path, read once when listed.
        /// </summary>
        public class FileSessionRow
        {
            public FileSessionRow(FileSession session, string path)
            {
                Session = session;
                Path = path;
            }

            public FileSession Session { get; private set; }
            public long DocID { get { return Session.DocID; } }
            public string Path { get; private set; }
            public string UserName { get { return Session.User != null ? Session.UserName : string.Empty; } }
            public string UserIPAddress { get { return Session.User != null ? Session.UserIPAddress : string.Empty; } }
        }

        private readonly ObservableCollection<FileSessionRow> sessions = new ObservableCollection<FileSessionRow>();

        public event Action<bool> CloseOutAction;

        public UserControlFileSessions()
        {
            InitializeComponent();
            xamDataGrid.DataSource = sessions;
        }

        private void UserControlFileSessions_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSessions();
        }

        private void LoadSessions()
        {
            sessions.Clear();
            SetBusy(true, "Loading file sessions...");

            var worker = new BackgroundWorker();
            worker.DoWork += (s, args) => { args.Result = GetSessionsFromServer(); };
            worker.RunWorkerCompleted += (s, args) =>
            {
                (args.Result as List<FileSessionRow>)?.ForEach(r => sessions.Add(r));
                SetBusy(false, string.Format("{0} file session(s)", sessions.Count));
            };
            worker.RunWorkerAsync();
        }

        private List<FileSessionRow> GetSessionsFromServer()
        {
            var rows = new List<FileSessionRow>();
            this.CallServer("GetSessionsFromServer", client =>
            {
                foreach (FileSession session in client.DocGetFileSessions() ?? new List<FileSession>())
                {
                    rows.Add(new FileSessionRow(session, client.DocGetLogicalPath(session.DocID, true)));
                }
            });
            return rows;
        }

        private void btnRelease_Click(object sender, RoutedEventArgs e)
        {
            var selected = new List<FileSessionRow>();
            foreach (Record rec in xamDataGrid.SelectedItems.Records)
            {
                var row = (rec as DataRecord)?.DataItem as FileSessionRow;
                if (row != null)
                    selected.Add(row);
            }
            if (selected.Count == 0)
                return;

            SetBusy(true, "Releasing file sessions...");
            var worker = new BackgroundWorker();
            worker.DoWork += (s, args) => { args.Result = ReleaseOnServer(selected); };
            worker.RunWorkerCompleted += (s, args) =>
            {
                // Only the sessions the server released leave the list.
                (args.Result as List<FileSessionRow>)?.ForEach(r => sessions.Remove(r));
                SetBusy(false, string.Format("{0} file session(s)", sessions.Count));
            };
            worker.RunWorkerAsync();
        }

        private List<FileSessionRow> ReleaseOnServer(List<FileSessionRow> rows)
        {
            var released = new List<FileSessionRow>();
            this.CallServer("ReleaseOnServer", client =>
            {
                foreach (FileSessionRow row in rows)
                {
                    if (client.DocReleaseFileByDocID(row.DocID))
                        released.Add(row);
                }
            });
            return released;
        }

        private void SetBusy(bool busy, string status)
        {
            btnRefresh.IsEnabled = !busy;
            btnRelease.IsEnabled = !busy;
            txtStatus.Text = status;
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadSessions();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
                CloseOutAction(true);
        }

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "File Sessions"; }
            set { }
        }

        #endregion
    }
}
