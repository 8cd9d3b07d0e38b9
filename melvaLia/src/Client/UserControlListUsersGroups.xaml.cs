using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using weldeRel.Ext;
using weldeRel.GUI.Client;
using static weldeRel.GUI.aldenoCommands;
using weldeRel.Util;
using Infragistics.Windows.DataPresenter;
using System.ServiceModel;
using weldeRel.Commands;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlListUsersGroups.xaml
    /// </summary>
    public partial class UserControlListUsersGroups : UserControl
    {
        private ObservableCollection<AldenoUserModel> Users = new ObservableCollection<AldenoUserModel>(); //Observer pattern implementation for user items.

        /// <summary>
        /// List of users (usernames) in the user grid. 
        /// </summary>
        public List<AldenoUserModel> UserList
        {
            get
            {
                // A new list is built on each read, so callers can change it without touching the
                // grid's collection.
                List<AldenoUserModel> userList = new List<AldenoUserModel>();
                Users.ForEach(u => userList.Add(u));
                return userList;
            }
        }

        public UserControlListUsersGroups()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            RefreshUsers();
        }

        /// <summary>
        /// Get the active user object from the grid.
        /// </summary>
        /// <returns>Return the active user. NULL if no user is active.</returns>
        public AldenoUserModel GetActiveUser() {
            DataRecord aDataRecord = xamDataGridUsers.ActiveRecord as DataRecord;
            if (aDataRecord != null) {
                return aDataRecord.DataItem as AldenoUserModel;
            }
            return null;
        }

        #region Select Records From Grid

        /// <summary>
        /// Get all users that are selected in the grid.
        /// </summary>
        /// <returns>List of selected users.</returns>
        public List<AldenoUserModel> GetSelectedUsers() {
            List<AldenoUserModel> selectedUsers = new List<AldenoUserModel>();
            foreach (var dataRecord in xamDataGridUsers.SelectedItems.Records) {
                // A record whose item is not a AldenoUserModel adds null to the list.
                AldenoUserModel aUser = ((DataRecord)dataRecord).DataItem as AldenoUserModel;
                selectedUsers.Add(aUser);
            }
            return selectedUsers;
        }

        #endregion Select Records From Grid

        #region Refresh Users

        /// <summary>
        /// Refresh's the user list.
        /// </summary>
        public void RefreshUsers() {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject())) {
                // Cleared on the UI thread before the load task starts, so users added by an
                // earlier load are dropped instead of shown twice.
                Users.Clear();
                System.Threading.Tasks.Task.Factory.StartNew(LoadUsersFromServer);
            }
            else {
                // In the designer no server call is made; one empty user gives the grid a row to
                // lay out.
                Users.Add(new AldenoUserModel());
            }
        }

        /// <summary>
        /// Load all of the users from the server.
        /// </summary>
        private void LoadUsersFromServer() {
            using (var serverTasksClient = ServerTaskClientExt.GetServerTaskClient()) {
                try {
                    serverTasksClient.UserGetList(GetUserOptions.flNone, false).ForEach(u =>
                    {
                        // User ID 1 is left out of the grid unless the current user is ID 1 as
                        // well.
                        if (u.UserID != 1 || weldeRel.Data.AldenoUser.Current.UserID == 1) {
                            // Users is bound to the grid, so it is only changed on the UI thread;
                            // this method runs on a background task.
                            this.Dispatcher.BeginInvoke(new Action(() => Users.Add(new AldenoUserModel(u))));
                        }
                    });

                    // Queued after every Add posted by the loop above, so the dispatcher binds the
                    // grid only once all users from this load are in the collection.
                    this.Dispatcher.BeginInvoke(new Action(() => this.xamDataGridUsers.DataSource = Users));
                }
                catch (EndpointNotFoundException e) {
                    DebugLogger.WriteLine("UserControlListProfiles", "Failed to talk to server in LoadProfilesFromServer");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> e) {
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                }
                finally {
                    // Close can throw if the channel is faulted; the using block then disposes the
                    // client again.
                    if (serverTasksClient != null) serverTasksClient.Close();
                }
            }
        }

        #endregion Refresh Users

        /// <summary>
        /// Event handler for the mouse double click on the user grid.
        /// </summary>
        private void xamDataGridUsers_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left) {
                var element = e.OriginalSource as DependencyObject;

                if (element == null) return;

                // Only clicks on cell content open the editor; clicks on the header or grid
                // background do nothing.
                if (element is CellValuePresenter || element is Image || element is TextBlock) {

                    var record = (Infragistics.Windows.Utilities.GetAncestorFromType(element, typeof(DataRecordPresenter), true) as DataRecordPresenter);
                    //if double click is on the header do nothing.

                    if (record == null) return;

                    // The command gets no parameter, so the user being edited has to come from the
                    // grid's active or selected record.
                    EditUser.Execute(null, this);
                }
            }
        }
    }
}
