/*
 * Shows the server's user sessions in a grid and lets the user end the selected sessions or all
 * other users' sessions. Loading and ending sessions each run the server call on a
 * BackgroundWorker. The shared sessions collection is changed only in the completion handlers, and
 * the grid is bound to that collection, so the grid updates through its change notifications. Each
 * UserSessionView wraps a UserSession, and termination sends the wrapped sessions back to the
 * server. Closing is reported to the host through CloseOutAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client.Views;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlUserSessions.xaml
    /// </summary>
    public partial class UserControlUserSessions : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Backing list for the grid; it holds views, not raw UserSession objects, and is filled
        /// only from the worker completion handlers.
        /// </summary>
        private ObservableCollection<UserSessionView> sessions = new ObservableCollection<UserSessionView>();

        public UserControlUserSessions()
        {
            InitializeComponent();
        }

        public void UserControlUserSessions_Loaded(object sender, RoutedEventArgs e)
        {
            // Binding happens before the fetch, so rows added later by the completion handler show
            // up without rebinding.
            xamDataGrid.DataSource = sessions;
            GetUserSessions();
        }

        /// <summary>
        /// Gets list of a user sessions from the server.
        /// </summary>
        private void GetUserSessions()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += BackgroundWorker_GetUserSessions;
            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            {
                // Only exceptions the worker did not catch reach here; caught endpoint or fault
                // errors instead arrive as a null result, which the null-conditional below skips,
                // leaving the grid empty.
                if (e.Error != null)
                {
                    DebugLogger.WriteException(e.Error);
                    return;
                }
                (e.Result as List<UserSession>)?.ForEach(session =>
                    {
                        sessions.Add(new UserSessionView(session));
                    });
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Gets list of a user sessions in background worker. 
        /// </summary>
        /// <param name="sender">The background worker.</param>
        /// <param name="e">The come event arguments.</param>
        private void BackgroundWorker_GetUserSessions(Object sender, DoWorkEventArgs e)
        {
            List<UserSession> result = null;

            // A new client is created per call and disposed when the using block ends, even after
            // a caught exception.
            using (var serverTask = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    result = serverTask.UserGetUserSessions();
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("String", "Failed to talk to server in MyFunction");
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> xSE)
                {
                    // The server error handler runs here on the worker thread, not the UI thread.
                    AldenoUtil.RunServerErrorHandler(xSE.Detail);
                }
            }

            e.Result = result;
        }

        public void TerminateSession(List<UserSessionView> sessionViewList)
        {
            // The views are unwrapped before the worker starts, and the lambda captures the
            // resulting list.
            List<UserSession> userSessionList = new List<UserSession>();
            sessionViewList.ForEach(session =>
                {
                    userSessionList.Add(session.Session);
                });

            var worker = new BackgroundWorker();
            worker.DoWork += (object senderObject, DoWorkEventArgs ex) => { BackgroundWorker_TerminateSession(userSessionList); };
            // This handler doesn't check args.Error, so the views leave the grid whether or not
            // the server call raised.
            worker.RunWorkerCompleted += (object source, RunWorkerCompletedEventArgs args) => {
                sessionViewList.ForEach(session =>
                {
                    sessions.Remove(session);
                });
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Terminates the given user sessions in background worker. 
        /// </summary>
        /// <param name="sessions">The sessions to terminate.</param>
        public void BackgroundWorker_TerminateSession(List<UserSession> sessions)
        {
            using (var serverTask = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    serverTask.UserTerminateSessions(sessions);
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("String", "Failed to talk to server in MyFunction");
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> xSE)
                {
                    AldenoUtil.RunServerErrorHandler(xSE.Detail);
                }
            }
        }

        private void btnEndSession_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, no worker is started.
            if (xamDataGrid.SelectedItems.Records.Count == 0)
                return;

            List<UserSessionView> sessionViewList = new List<UserSessionView>();
            foreach (var selSession in xamDataGrid.SelectedItems.Records)
            {
                UserSessionView session = (selSession as Infragistics.Windows.DataPresenter.DataRecord).DataItem as UserSessionView;
                // Only the current user's sessions whose Application is "eFileCabinet" are
                // refused, with one message per such record; the other selected rows are still
                // terminated.
                if (session.UserId == AldenoUser.Current.UserID && session.Session.Application == "eFileCabinet") // you try to terminate your own session
                    MessageBox.Show(StringExt.GetStringFromResource("UserControlUserSessionsTerminateOwnSession"));
                else
                    sessionViewList.Add(session);
            }
            TerminateSession(sessionViewList);  
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps the refetch from appending duplicates of rows already shown.
            sessions.Clear();
            GetUserSessions();
        }

        private void btnEndAllSessions_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(StringExt.GetStringFromResource("UserControlUserSessionsEndAllSessionsConfirm"), "",MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                return;

            List<UserSessionView> sessionViewList = new List<UserSessionView>();
            foreach (var session in sessions)
            {
                // Unlike the single-session path, this skips every session of the current user,
                // whatever its application. Example: current user A has two sessions and user B
                // has one, so only B's session is sent.
                if (session.UserId != AldenoUser.Current.UserID)
                    sessionViewList.Add(session);
            }
            TerminateSession(sessionViewList);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CallClosing(true);
        }

        public event Action<bool> CloseOutAction;
        
        /// <summary>
        /// CloseOutAction has no default handler, so the null check prevents a
        /// NullReferenceException when no host has subscribed.
        /// </summary>
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        public Window CurentWindow { get; set; }

        /// <summary>
        /// The setter discards its value; the getter reads the resource string on every access.
        /// </summary>
        public string Title { get => StringExt.GetStringFromResource("UserControlUserSessionsTitle"); set { }  }
    }
}
