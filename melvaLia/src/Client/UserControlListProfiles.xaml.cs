/*
 * Fetches all profiles from the server and shows them in a grid, and lets callers read the full
 * list, the active row or the selected rows. Loading the control calls RefreshProfiles, which
 * queues LoadProfilesFromServer on the dispatcher. That method gets the profiles through a service
 * client, drops one of them, refills the shared Profiles collection and binds it to the grid.
 * Server faults go to the shared error handler, while an unreachable endpoint is only logged. A
 * left double-click on a record's cell, image or text runs the edit-profile command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Ext;
using weldeRel.Util;
using weldeRel.Commands;
using System.ComponentModel;
using System.Collections.ObjectModel;
using weldeRel.Data.Profiling;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlListProfiles.xaml
    /// </summary>
    public partial class UserControlListProfiles : UserControl
    {
        public List<AldenoProfileModel>  ProfileList
        {
            get
            {
                // Returns a copy, so callers changing the list do not change the grid's rows.
                var ps = new List<AldenoProfileModel>();
                Profiles.ForEach(p => ps.Add(p));
                return ps;
            }
         }

        /// <summary>
        /// Gives null when there is no active record or when it is not a DataRecord, since the as
        /// cast fails.
        /// </summary>
        public AldenoProfileModel GetActiveProfile()
        {
            var active = xamDataGridProfiles.ActiveRecord as DataRecord;
            if (active != null)
                return (active.DataItem as AldenoProfileModel);
            return null;
        }

        /// <summary>
        /// Models are added in the order SelectedItems.Records yields them, so an empty selection
        /// gives an empty list.
        /// </summary>
        public List<AldenoProfileModel> GetSelectedProfiles()
        {
            var cabs = new List<AldenoProfileModel>();
            var selected = xamDataGridProfiles.SelectedItems;
            foreach (var item in selected.Records)
            {
                var profileItem = (item as DataRecord).DataItem as AldenoProfileModel;
                cabs.Add(profileItem);
            }
            return cabs;
        }

        public void RefreshProfiles()
        {
            // In design mode nothing is loaded, so the designer shows an empty grid.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Queued at Background priority so loading runs after layout, on the UI thread
                // that owns the grid.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(LoadProfilesFromServer));
            }
        }
        /// <summary>
        /// This is the same collection that ProfileList copies and the grid is bound to after each
        /// load.
        /// </summary>
        public ObservableCollection<AldenoProfileModel> Profiles = new ObservableCollection<AldenoProfileModel>();

        public UserControlListProfiles()
        {
            InitializeComponent();
            // With the control as its own DataContext, XAML bindings resolve against its members.
            this.DataContext = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded event, so the list is fetched again each time the control is
            // loaded.
            RefreshProfiles();
        }

        private void LoadProfilesFromServer()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The server result is copied into a List so that Find and Remove can be used
                    // on it.
                    var profiles = new List<AldenoProfile>(client.DocGetAllProfiles());
                    // The profile with ID 2 is removed and never shown in this list.
                    var defaultProfile = profiles.Find(p => p.ProfileID == 2);
                    if (defaultProfile != null)
                        profiles.Remove(defaultProfile);
                    // Cleared before refilling so repeated refreshes do not duplicate rows.
                    Profiles.Clear();
                    profiles.ForEach(p => Profiles.Add(new AldenoProfileModel(p)));
                    // The grid is rebound after each fill, so it shows Profiles even if it had no
                    // source before.
                    xamDataGridProfiles.DataSource = Profiles;
                }
                catch (EndpointNotFoundException ee)
                {
                    DebugLogger.WriteLine("UserControlListProfiles", "Failed to talk to server in LoadProfilesFromServer");
                    DebugLogger.WriteException(ee);
                }
                catch (FaultException<AldenoServerError> se)
                {
                    AldenoUtil.RunServerErrorHandler(se.Detail);
                }
                finally
                {
                    // Runs on success and on failure alike, before using disposes the client.
                    if (client != null) client.Close();
                }
            }

        }

        /// <summary>
        /// Ignores right-clicks and clicks on headers or empty grid space, because the clicked
        /// element must sit inside a DataRecordPresenter.
        /// </summary>
        private void xamDataGridProfiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var o = e.OriginalSource as DependencyObject;
                if (o == null)
                    return;
                if (o is CellValuePresenter || o is Image || o is TextBlock)
                {
                    var dr = Infragistics.Windows.Utilities.GetAncestorFromType(o, typeof(DataRecordPresenter), true);
                    var dataRecordPresenter = dr as DataRecordPresenter;

                    if (dataRecordPresenter == null)
                        return;
                    // Unlike the cabinet list, the control is passed as the command parameter and
                    // the target is null.
                    aldenoCommands.EditProfile.Execute(this, null);
                }
            }
        }
    }
}
