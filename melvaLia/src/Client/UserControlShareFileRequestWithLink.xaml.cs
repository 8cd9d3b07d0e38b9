/*
 * Collects link-sharing options for a folder, sends them to the server in a background task, and
 * reports back through the CloseOutAction event. The constructor sets default list selections,
 * which the two Get methods turn into numbers. SendFile reads every control value on the UI thread
 * and then starts the task. The task calls the server and passes the returned message to
 * ShowMessage. If the task fails, the error is shown in a message box on the UI thread.
 */
using weldeRel.Classes;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlShareFileRequestWithLink.xaml
    /// </summary>
    public partial class UserControlShareFileRequestWithLink : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Folder identifier from the constructor, passed unchanged as the last argument of
        /// ShareFileRequestWithLink.
        /// </summary>
        string _selectedFolderGuid;
        string _title;
        Window _currentWindow;
        public UserControlShareFileRequestWithLink(string selectedFolderGuid)
        {
            this.InitializeComponent();

            this.Title = "Request a File Link";
            this.AccessListBox.SelectedIndex = 0;
            // Index 4 makes GetExpirationCount return 30 until the user changes the selection.
            this.ExpirationListBox.SelectedIndex = 4;
            this._selectedFolderGuid = selectedFolderGuid;
        }
        public string Title { get { return this._title; } set { this._title = value; } }
        public Window CurentWindow { get { return this._currentWindow; } set { this._currentWindow = value; } }
        public event Action<bool> CloseOutAction;

        public void CallClose(bool result)
        {
            if (this.CloseOutAction != null)
                this.CloseOutAction(result);
        }

        public int GetDownloadCount()
        {
            // Index 0 maps to -1, and any other index is returned as is, so index 2 yields 2.
            if (this.AccessListBox.SelectedIndex == 0)
                return -1;
            else
                return this.AccessListBox.SelectedIndex;
        }
        public int GetExpirationCount()
        {
            // The after-one-day item is matched by reference before the index switch, so it yields
            // 1 wherever it sits in the list.
            if (this.ExpirationListBox.SelectedItem as ComboBoxItem == this.ExpirationOptionAfterOneDayListItem)
                return 1;

            switch (this.ExpirationListBox.SelectedIndex)
            {
                case 0:
                    return -1;
                case 1:
                    return 365;
                case 2:
                    return 183;
                case 3:
                    return 91;
                case 4:
                    return 30;
                case 5:
                    return 7;
                case 6:
                    return 1;
                // Any index outside 0 to 6, including -1 when nothing is selected, gives -1, the
                // same as index 0.
                default:
                    return -1;
            }
        }
        private void SendFile_SendButton_Click(object sender, RoutedEventArgs e)
        {
            if (InputValid())
            {
                SendFile();
                this.CallClose(true);
            }
        }
        private void SendFile_CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.CallClose(false);
        }
        private bool InputValid()
        {
            return true;
        }

        private void SendFile()
        {
            // These values are read before the task starts because the task body runs off the UI
            // thread, and WPF controls may only be read on the thread that owns them.
            int maxDownloads = this.GetDownloadCount();
            bool requireSecurity = this.SecurityCheckBox.IsChecked.Value;
            bool notify = this.EmailNotificationCheck.IsChecked.Value;
            int expiration = this.GetExpirationCount();

            //Create a task so we can fire and forget from the Client to the Server
            Task task = new Task(() =>
            {
                // Both clients are disposed by their using blocks inside the task, after the
                // server reply has been forwarded to ShowMessage.
                using (ServerTasksClient client = ServerTasksClient.CreateClient(weldeRel.Settings.UserSettings.Instance.MostRecentServer.Address, weldeRel.Settings.UserSettings.Instance.MostRecentServer.Port))
                {
                    string resultsMessage = client.ShareFileRequestWithLink(maxDownloads, requireSecurity, notify, expiration, this._selectedFolderGuid);
                    using (ClientTasksClient ClientTasks = weldeRel.Ext.ServerTaskClientExt.GetClientTaskClient())
                    {
                        ClientTasks.ShowMessage(resultsMessage, true);
                    }
                }
            });
            task.Start();
            // Runs only when the task faulted, on the UI synchronization context captured here, so
            // the MessageBox appears on the UI thread. GetBaseException unwraps the
            // AggregateException to the innermost error message.
            task.ContinueWith(t => MessageBox.Show(t.Exception.GetBaseException().Message, Title),
                System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
            // Closes without waiting for the task. The message shown by the task reports the
            // result; only a failure is reported here.
            CallClose(true);
        }
    }
}
