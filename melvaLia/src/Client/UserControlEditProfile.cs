/*
 * A WPF control that edits a profile's name, its retention settings and its ordered list of
 * attributes against a server. On load, a background task fetches every attribute and binds them,
 * sorted by name, to the left grid. A continuation then rebuilds the profile's attribute list on
 * the dispatcher by matching the stored attribute IDs against that grid's records, so both grids
 * hold the same model instances. Add, remove and reorder act on ProfileDecorator, which is also
 * the DataContext. OK validates the input, saves on the dispatcher and raises
 * CloseOutAction(false) on success; Cancel raises CloseOutAction(true).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using weldeRel.Data.Profiling;
using weldeRel.Commands;
using weldeRel.Ext;
using Infragistics.Windows.DataPresenter;
using weldeRel.Util;
using System.Threading.Tasks;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlEditProfile.xaml
    /// </summary>
	public partial class UserControlEditProfile : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "This is false positive.")]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        /// <summary>
        /// Handlers receive true when the user cancelled and false after a successful save; it is
        /// raised only when a handler is attached.
        /// </summary>
        public event Action<bool> CloseOutAction;
        /// <summary>
        /// The model being edited. The default constructor creates it around a placeholder profile,
        /// the ID constructor swaps in the fetched profile, and Loaded makes it the DataContext.
        /// </summary>
        private AldenoProfileModel ProfileDecorator;
        /// <summary>
        /// Reassigned on every UpdateAttributeList call, so after each reload the left grid's
        /// records are new model instances.
        /// </summary>
        public List<AldenoAttributeModel> AllAttributes { get; set; }

        public Window CurentWindow { get; set; }

        /// <summary>
        /// Resolved once when the control is built; the ID constructor replaces it with the "new"
        /// text when the profile has no server ID.
        /// </summary>
        private string _title = StringExt.GetStringFromResource("EditProfileTitle");

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }


        public UserControlEditProfile()
        {
            InitializeComponent();
            ProfileDecorator = new AldenoProfileModel(new AldenoProfile() { DisplayName = "New Profile" });
        }
        /// <summary>
        /// Falls back to the placeholder profile when GetProfile returns null. An ID below 1, such
        /// as 0 for an unsaved profile, selects the new-profile title. The retention editor is
        /// loaded only when retention is enabled in the server settings.
        /// </summary>
        public UserControlEditProfile(long profileID) : this()
        {
            var profile = GetProfile(profileID) ?? this.ProfileDecorator.Profile;
            this.ProfileDecorator.Profile = profile;

            if (profile.ProfileID < 1)
            {
                _title = StringExt.GetStringFromResource("EditProfileTitleNew");
            }            
         
            if (ServerSettings.Instance.KeyEnabledRetention)
            {
                ucEditRetention.Doc = ProfileDecorator;
                ucEditRetention.LoadForCabinet();
            }
        }

        /// <summary>
        /// Returns null after a missing endpoint, which is logged, or a server fault, which is
        /// passed to the error handler; other exceptions propagate. The client is closed in finally
        /// and then disposed by the using block.
        /// </summary>
        private AldenoProfile GetProfile(long profileID)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetProfile(profileID);
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlEditProfile", "Failed to talk to server in GetProfile");
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Queued from New and Edit at Background priority. After the save it reloads the whole
        /// list and adds the reloaded record with the matching ID to the profile, so the profile
        /// points at the fresh model. If the save failed, savedAttribute stays null: the list is
        /// still reloaded but nothing is added.
        /// </summary>
        private void SaveAttribute(AldenoAttributeModel decorator)
        {
            AldenoAttribute savedAttribute = null;

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    savedAttribute = client.DocSaveAttribute(decorator.Attribute);
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlEditProfile", "Failed to talk to server in SaveAttribute");
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
            // Here the call runs on the UI thread, where Dispatcher.Invoke runs its delegate
            // directly, so DataSource is already set when the loop below runs.
            UpdateAttributeList();

            foreach (Record item in this.xamDataGridAttributes.Records)
            {
                var a = (item as DataRecord).DataItem as AldenoAttributeModel;
                if (a != null && savedAttribute != null && a.Attribute.AttributeID == savedAttribute.AttributeID)
                {
                    ProfileDecorator.AddAttribute(a);
                    return;
                }
            }
        }

        /// <summary>
        /// Called from the Loaded background task and from SaveAttribute on the UI thread. The
        /// server call runs on the caller's thread, and the sort and grid binding are marshalled
        /// through Dispatcher.Invoke. Only a missing endpoint is caught; a server fault propagates
        /// to the caller.
        /// </summary>
        private void UpdateAttributeList()
        {            
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var attributes = client.DocGetAllAttributes();
                    AllAttributes = attributes.ToList().ConvertAll(a => new AldenoAttributeModel(a));

                    Dispatcher.Invoke(
                        new Action(() =>
                        {
                            // Sorting by name, e.g. "Zip", "Amount" becomes "Amount", "Zip".
                            AllAttributes = AllAttributes.OrderBy(x => x.Name).ToList();
                            xamDataGridAttributes.DataSource = AllAttributes;
                        }
                    ));
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlEditProfile", "Failed to talk to server in UpdateAttributeList");
                    DebugLogger.WriteException(ex);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }

        /// <summary>
        /// Returns false for the first item (newIndex -1) and for an item not in the list (IndexOf
        /// -1 gives -2). MoveAttributes stops a batch on false.
        /// </summary>
        private bool MoveItemUp(AldenoAttributeModel item)
        {
            var list = ProfileDecorator.Attributes;
            var index = list.IndexOf(item);
            var newIndex = index - 1;
            if (newIndex >= 0)
            {
                list.Move(index, newIndex);
                return true;
            }
            return false;
        } 

        /// <summary>
        /// Returns false for the last item, where newIndex equals Count.
        /// </summary>
        private bool MoveItemDown(AldenoAttributeModel item)
        {
            var list = ProfileDecorator.Attributes;
            var index = list.IndexOf(item);
            var newIndex = index + 1;
            if (newIndex < list.Count)
            {
                list.Move(index, newIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// With several selected rows it moves them in index order so they do not pass each other:
        /// ascending for up, descending for down. For example, indices 1 and 2 moving up become 0
        /// and 1. If the selection includes the edge row, the first move fails and the loop stops,
        /// so the whole block stays where it is.
        /// </summary>
        private void MoveAttributes(Func<AldenoAttributeModel, bool> moveFunc, bool handleItemsDescending)
        {
            DataPresenterBase.SelectedItemHolder selectedHolder = this.xamDataGridProfileAttributes.SelectedItems;

            if (selectedHolder.Count() > 1)
            {
                var attrToIndex = new Dictionary<int, AldenoAttributeModel>();
                foreach (DataRecord record in selectedHolder.Records)
                {
                    var item = record.DataItem as AldenoAttributeModel;
                    // Keyed by the current position in the profile list, which drives the order
                    // used below.
                    attrToIndex[ProfileDecorator.Attributes.IndexOf(item)] = item;
                }

                var list = handleItemsDescending ? attrToIndex.OrderByDescending(i => i.Key) : attrToIndex.OrderBy(i => i.Key);

                foreach (var pair in list)
                {
                    if (!moveFunc(pair.Value))
                        break;
                }
            }
            else if (selectedHolder.Count() == 1)
            {
                var item = (selectedHolder.Records[0] as DataRecord).DataItem as AldenoAttributeModel;
                moveFunc(item);
            }
        }

        /// <summary>
        /// When SaveToServer returns false, the duplicate-name label is shown and the control stays
        /// open.
        /// </summary>
        private void SaveAndOK()
        {
            if (ProfileDecorator.SaveToServer())
            {
                if (CloseOutAction != null)
                    CloseOutAction(false);
            }
            else
            {
                lblDuplicateNameError.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Both checks always run so that both error labels are updated in one pass. A name of only
        /// spaces counts as empty.
        /// </summary>
        private bool IsInfoValid()
        {
            bool retVal = true;

            if (string.IsNullOrEmpty(ProfileDecorator.Name.Trim()))
            {
                retVal = false;
                lblNameError.Visibility = Visibility.Visible;
            }
            else
            {
                lblNameError.Visibility = Visibility.Collapsed;
            }

            if (ProfileDecorator.Attributes.Count < 1)
            {
                retVal = false;
                lblFieldsError.Visibility = Visibility.Visible;
            }
            else
            {
                lblFieldsError.Visibility = Visibility.Collapsed;
            }

            return retVal;
        }

        #region Event Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // this is from legacy client
            chkApplyRetention.IsChecked = ProfileDecorator.RetentionDateYears > 0 || ProfileDecorator.RetentionDateMonths > 0 || ProfileDecorator.RetentionDateDays > 0;


            // The continuation is not restricted by task options, so it runs even if
            // UpdateAttributeList throws. It runs on a pool thread, which is why
            // SetupProfileAttributes marshals its work with BeginInvoke.
            Task.Factory.StartNew(() =>
            {
                UpdateAttributeList();
            }).ContinueWith(x=> {

                SetupProfileAttributes();
            });

            // Set right away, before the background load finishes.
            this.DataContext = ProfileDecorator;
        }

        /// <summary>
        /// The IDs are captured before both lists are cleared, then the profile is rebuilt in its
        /// original order from the grid's instances. IDs missing from the grid are dropped: profile
        /// IDs [7, 3] with only 3 in the grid leave [3].
        /// </summary>
        private void SetupProfileAttributes()
        {
            //get all cloned attribute IDs.
            var attributeIDs = new List<long>();
            foreach (var item in ProfileDecorator.Profile.Attributes)
            {
                attributeIDs.Add(item.AttributeID);
            }
   
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ProfileDecorator.ClearAttributes();
                ProfileDecorator.Profile.Attributes.Clear();

                //now combine what we have from profileDecorator
                foreach (var attrID in attributeIDs)
                {
                    foreach (Record item in this.xamDataGridAttributes.Records)
                    {
                        var a = (item as DataRecord).DataItem as AldenoAttributeModel;
                        if (a != null && a.Attribute.AttributeID == attrID)
                        {
                            ProfileDecorator.AddAttribute(a);
                            break;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// On OK, the save is queued at Background priority, behind pending higher-priority
        /// dispatcher work.
        /// </summary>
        private void New_Click(object sender, RoutedEventArgs e)
        {
            var win = new winEditAttribute();
            win.Title = StringExt.GetStringFromResource("UserControlEditProfileDefalultTitle");
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = Application.Current.MainWindow;
            var result = win.ShowDialog();

            if (result == true)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background
                        , new Action<AldenoAttributeModel>(SaveAttribute), win.Attribute);
            }
        }
        
        /// <summary>
        /// Uses the grid's active record rather than its selection, and hands the existing model to
        /// the dialog.
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var record = this.xamDataGridAttributes.ActiveRecord;

            if (record != null)
            {
                AldenoAttributeModel attr = (record as DataRecord).DataItem as AldenoAttributeModel;

                var win = new winEditAttribute();
                win.Attribute = attr;
                win.Title = StringExt.GetStringFromResource("UserControlEditProfileAttribute");
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.Owner = Application.Current.MainWindow;
                var result = win.ShowDialog();

                if (result == true)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background
                            , new Action<AldenoAttributeModel>(SaveAttribute), win.Attribute);
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
                CloseOutAction(true);
        }

        /// <summary>
        /// Validation runs synchronously; only the save is deferred to the dispatcher.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (IsInfoValid() == true)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background
                        , new Action(SaveAndOK));
            }
        }

        /// <summary>
        /// Adds every selected left-grid record. How duplicates are handled depends on
        /// AddAttribute.
        /// </summary>
        private void AddToList_Click(object sender, RoutedEventArgs e)
        {
            DataPresenterBase.SelectedItemHolder selectedHolder = this.xamDataGridAttributes.SelectedItems;

            if (selectedHolder.Count() > 0)
            {
                foreach (DataRecord record in selectedHolder.Records)
                {
                    ProfileDecorator.AddAttribute(record.DataItem as AldenoAttributeModel);
                }
            }
        }
        
        /// <summary>
        /// The selection is copied first so that removals, which change the grid's records, do not
        /// happen while the selection is being enumerated.
        /// </summary>
        private void RemoveFromList_Click(object sender, RoutedEventArgs e)
        {
            DataPresenterBase.SelectedItemHolder selectedHolder = this.xamDataGridProfileAttributes.SelectedItems;

            if (selectedHolder.Count() > 0)
            {
                List<AldenoAttributeModel> list = new List<AldenoAttributeModel>();

                foreach (DataRecord record in selectedHolder.Records)
                {
                    list.Add(record.DataItem as AldenoAttributeModel);
                }

                foreach (var item in list)
                {
                    ProfileDecorator.RemoveAttribute(item);
                }
            }
        }
        
        private void MoveFieldUp_Click(object sender, RoutedEventArgs e)
        {
            // Ascending order, so the topmost selected row moves first.
            MoveAttributes(MoveItemUp, false);
        }

        private void MoveFieldDown_Click(object sender, RoutedEventArgs e)
        {
            // Descending order, so the bottom selected row moves first.
            MoveAttributes(MoveItemDown, true);
        }
        #endregion

        /// <summary>
        /// Raises PropertyChanged for the given property name on this control.
        /// </summary>
        private void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        //Added to fix issues with retention date
        private void chkApplyRetention_Click(object sender, RoutedEventArgs e)
        {
            // Any click, checking or unchecking, resets all three retention parts to zero.
            ProfileDecorator.RetentionDateYears = 0;
            ProfileDecorator.RetentionDateMonths = 0;
            ProfileDecorator.RetentionDateDays = 0;
        }
    }
}
