/*
 * Loads the admin groups of the current MelreRa account on a background thread, lets the user pick
 * one, and raises GroupSelected with the choice held in SelectedGroup. The fetch result comes back
 * to the UI thread through the Dispatcher. A null result counts as failure and shows the error
 * recorded under this control's errorId, while an empty list shows a no-groups message. Cancel
 * only forwards to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using weldeRel.Classes;
using weldeRel;
using weldeRel.GUI;
using weldeRel.GUI.Client.Views;
using weldeRel.Data;
using weldeRel.Ext;
using System.Threading;
using System.ServiceModel;
using System.Printing;
using weldeRel.Classes.Util.MelreRa;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlMelreRaSelectAdminGroup.xaml
    /// </summary>
    public partial class UserControlMelreRaSelectAdminGroup : UserControl
    {
        public event Action Cancel;
        public event Action GroupSelected;

        /// <summary>
        /// Set again on each Select click from the combo box; it is null when nothing is selected.
        /// </summary>
        public SdUserGroupInfo SelectedGroup { get; set; }
        GifImage waitImage;

        /// <summary>
        /// A per-instance id used as the key for errors that MelreRaClientInterface records,
        /// so this control reads only its own failure text.
        /// </summary>
        private string errorId = Guid.NewGuid().ToString();

        #region UI Events

        public UserControlMelreRaSelectAdminGroup()
        {
            InitializeComponent();

            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);
        }

        /// <summary>
        /// Shows the wait dialog and clears old messages before the thread starts, so a repeated
        /// call begins from a clean state. GetAccountAdminGroups runs on the worker thread, and its
        /// result is posted back to ProcessAdminGroups on the UI thread.
        /// </summary>
        public void LoadAdminGroups()
        {
            SetWaitDialogStatus("LoadingAdminGroups".GetStringFromResource(), true);
            ClearMessages();

            Thread t = new Thread(() =>
            {
                List<SdUserGroupInfo> groups = MelreRaClientInterface.GetAccountAdminGroups(errorId);
                this.Dispatcher.BeginInvoke(new Action<List<SdUserGroupInfo>>(ProcessAdminGroups), groups);
            });
            t.Start();
        }

        /// <summary>
        /// Null and empty mean different things: null means the fetch failed, and an empty list
        /// means it succeeded but found no groups. When groups exist, the first one is preselected.
        /// </summary>
        private void ProcessAdminGroups(List<SdUserGroupInfo> groups)
        {
            SetWaitDialogStatus(string.Empty, false);
            if (groups == null)
            {
                ShowMessage(GetErrorMessage(), true);                
            }
            else
            {
                cbxGroups.ItemsSource = groups;
                cbxGroups.DisplayMemberPath = "name";
                if (cbxGroups.Items.Count > 0)
                {
                    cbxGroups.SelectedItem = cbxGroups.Items.GetItemAt(0);
                }
                else
                {
                    ShowMessage("NoGroupsForAdmin".GetStringFromResource(), true);
                }
            }
        }        

        /// <summary>
        /// Prefers the specific error recorded under this control's errorId and falls back to a
        /// generic resource string when none was recorded.
        /// </summary>
        private string GetErrorMessage()
        {
            if (MelreRaErrors.HasError(errorId))
            {
                return MelreRaErrors.Error(errorId);
            }
            else
            {
                return "MelreRaUnableToLoadGroups".GetStringFromResource();
            }
        }

        #endregion

        #region Helper Methods

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            txtWaitStatus.Text = statusText;
            waitDlg.Visibility = show == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowMessage(string message, bool isErrorMessage)
        {
            txtMessage.Text = message;
            if (isErrorMessage)
            {
                txtMessage.Foreground = Brushes.Red;
            }
            else
            {
                txtMessage.Foreground = Brushes.Black;
            }
            // Here the message text block itself is toggled, and ClearMessages collapses the same
            // element.
            txtMessage.Visibility = System.Windows.Visibility.Visible;
        }

        private void ClearMessages()
        {
            txtMessage.Visibility = System.Windows.Visibility.Collapsed;
            txtMessage.Text = "";
        }

        #endregion Helper Methos

        /// <summary>
        /// An empty selection shows the prompt in black, as information and not as an error, and
        /// GroupSelected is not raised.
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            SelectedGroup = cbxGroups.SelectedItem as SdUserGroupInfo;
            if (SelectedGroup == null)
            {
                ShowMessage("Please select a group.", false);
            }
            else if (GroupSelected != null)
            {
                GroupSelected();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Cancel != null)
            {
                Cancel();
            }
        }
    }
}
