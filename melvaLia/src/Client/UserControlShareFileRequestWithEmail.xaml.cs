/*
 * Collects recipient emails, a subject, a body, a download limit, an expiry and two options. It
 * then asks the server to send a ShareFile file request for the folder whose id the constructor
 * receives. GetDownloadCount and GetExpirationCount turn the two combo box selections into
 * numbers. Send validates the input, fills in a default subject if none was given, and calls the
 * server. On success it raises CloseOutAction with true. On failure it logs the error, shows a
 * message box and raises false. Cancel raises false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using weldeRel.GUI;
using weldeRel.Settings;
using pelvaLia;
using aldenoShareFileApi.Classes;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlShareFileRequestWithEmail.xaml
    /// </summary>
    public partial class UserControlShareFileRequestWithEmail : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// The folder id is passed unchanged to the server request.
        /// </summary>
        string sfFolderGuid;
        string _title;
        Window _currentWindow;

        public UserControlShareFileRequestWithEmail(string selectedFolderGuid)
        {
            InitializeComponent();

            Title = "Request File with Email";

            // Both lists start on their first entry, which both getters map to -1.
            ExpirationListBox.SelectedIndex = 0;
            AccessListBox.SelectedIndex = 0;
            sfFolderGuid = selectedFolderGuid;
        } // Constructor

        #region Properties

        public String Title { get { return this._title; } set { this._title = value; } }
        public Window CurentWindow { get { return this._currentWindow; } set { this._currentWindow = value; } }

        #endregion Properties

        #region Events
        // Create the OnCloseOut event method. It gets called by other lower level sub user controls. 
        public event Action<Boolean> CloseOutAction;
        public void CallClose(Boolean result)
        {   // fire the OnClooseOut Event to tell the parent user control that it is time to close.
            if (CloseOutAction != null)
                CloseOutAction(result);
        }
        #endregion Events

        #region Methods
        public int GetDownloadCount()
        {
            // Any other index is used directly as the count, so index 3 means 3 downloads; the
            // order of the list items must therefore match their counts.
            if (AccessListBox.SelectedIndex == 0) // Unlimited
                return -1;
            else
                return AccessListBox.SelectedIndex;
        }

        public int GetExpirationCount()
        {
            // The one-day item is matched by reference before the index table and returns 1
            // whatever its index. Otherwise the index is mapped, so index 2 gives 183. When
            // nothing is selected, SelectedIndex is -1 and the method returns 0.
            if (ExpirationListBox.SelectedItem as ComboBoxItem == ExpirationOptionAfterOneDayListItem) // Expire after 1 day is intentionally different
                return 1;
            else
            {
                switch (ExpirationListBox.SelectedIndex)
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
                    default:
                        return 0;
                }
            }
        }
        #endregion Methods

        #region Event Handlers
        private void SendFile_SendButton_Click(object sender, RoutedEventArgs e)
        {
            if (InputValid())
            {
                SendFile();
            }
        }

        private bool InputValid()
        {
            bool output = true;

            if (string.IsNullOrEmpty(EmailTxt.Text) || !EmailTxt.Text.Contains("@"))
                output = false;

            // The default subject is filled in even when the email check fails; invalid input
            // shows nothing and does not close the control.
            if (string.IsNullOrEmpty(SubjectTxt.Text))
                SubjectTxt.Text = "sybeLix File has been shared with you via ShareFile!";

            return output;
        }

        private void SendFile()
        {
            string Subject = SubjectTxt.Text;
            string Body = BodyTxtBox.Text;
            List<string> emails = EmailTxt.Text.Replace(" ", "").Split(';', ',').ToList();
            int Downloads = GetDownloadCount();
            bool Security = SecurityCheckBox.IsChecked.Value;
            bool NotifyMe = EmailNotificationCheck.IsChecked.Value;
            int Expires = GetExpirationCount();

            ShareFileDataModel sfModel = new ShareFileDataModel();

            using (ServerTasksClient stask = ServerTasksClient.CreateClient(UserSettings.Instance.MostRecentServer.Address, UserSettings.Instance.MostRecentServer.Port))
            {
                // The server reports success as a boolean, and a false result takes the failure
                // path below.
                if (!stask.ShareFileRequestWithEmail(Subject, Body, emails, Downloads, Security, NotifyMe, Expires, sfFolderGuid))
                {
                    weldeRel.Util.DebugLogger.WriteException(new Exception("Failed to send files through ShareFile!"));
                    MessageBox.Show("Failed to send files through ShareFile!", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    // On failure, CloseOutAction is raised once, with false.
                    CallClose(false);
                    return;
                }
                emails.Clear();
            }

            // Only reached when the server request succeeded.
            CallClose(true);
        } // SendFile

        private void SendFile_CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CallClose(false);
        } // CancelButton_Click
        #endregion Event Handlers
    }
}
