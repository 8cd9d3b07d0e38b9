using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;

namespace melvaLia.GUI
{
    /// <summary>
    /// Edits the name, the profile and the attribute values of a drawer, folder or file. Save
    /// checks the input, saves through the item when SaveToServer is set, and closes with true.
    /// Inside a wizard the Save and Cancel buttons and the name field can be hidden and the
    /// wizard calls IsInfoValid itself.
    /// </summary>
    public partial class UserControlEditDocProfile : UserControl, IClosableInPageControl
    {
        private IProfileEditable _profileInfo;
        private List<AldenoProfile> _profiles;
        // Set while the profile list is filled or selected from code, so only a choice of the
        // user changes the item's profile.
        private bool _selectingProfile;

        public event Action<bool> CloseOutAction = delegate { };
        /// <summary>
        /// Raised after Save or Cancel, once CloseOutAction has run.
        /// </summary>
        public event Action DialogClosing = delegate { };

        public UserControlEditDocProfile()
        {
            InitializeComponent();
            ShowSaveCancel = true;
            ShowNameField = true;
            SaveToServer = true;
            CheckDuplicateName = true;
        }

        public UserControlEditDocProfile(bool saveToServer, bool checkDuplicateName, bool isFile, bool showApplyToAllItems)
            : this()
        {
            SaveToServer = saveToServer;
            CheckDuplicateName = checkDuplicateName;
            IsFile = isFile;
            ShowApplyToAllItems = showApplyToAllItems;
        }

        #region Properties

        /// <summary>
        /// The item edited; its fields are bound directly, so edits go to it at once.
        /// </summary>
        public IProfileEditable ProfileInfo
        {
            get
            {
                return _profileInfo;
            }
            set
            {
                if (_profileInfo != null)
                    _profileInfo.AttributesChanged -= ProfileInfo_AttributesChanged;

                _profileInfo = value;

                if (_profileInfo != null)
                    _profileInfo.AttributesChanged += ProfileInfo_AttributesChanged;

                LoadDataForItem();
            }
        }

        public bool ShowSaveCancel
        {
            get { return pnlSaveCancel.Visibility == Visibility.Visible; }
            set { pnlSaveCancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool ShowNameField
        {
            get { return pnlName.Visibility == Visibility.Visible; }
            set { pnlName.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// When false, Save only checks the input and closes; the caller stores the item.
        /// </summary>
        public bool SaveToServer { get; set; }

        public bool CheckDuplicateName { get; set; }

        private bool _isFile;
        public bool IsFile
        {
            get { return _isFile; }
            set { _isFile = value; UpdateOptionVisibility(); }
        }

        private bool _showApplyToAllItems;
        public bool ShowApplyToAllItems
        {
            get { return _showApplyToAllItems; }
            set { _showApplyToAllItems = value; UpdateOptionVisibility(); }
        }

        private bool _itemsAreBeingDraggedIntoACabinet;
        /// <summary>
        /// Items dropped on a cabinet become drawers, which cannot be sent to MelreRa.
        /// </summary>
        public bool ItemsAreBeingDraggedIntoACabinet
        {
            get { return _itemsAreBeingDraggedIntoACabinet; }
            set { _itemsAreBeingDraggedIntoACabinet = value; UpdateOptionVisibility(); }
        }

        public bool ApplyToAllItems
        {
            get { return chkApplyToAllItems.IsChecked.GetValueOrDefault(); }
            set { chkApplyToAllItems.IsChecked = value; }
        }

        public bool SendToMelreRa
        {
            get { return chkSendToMelreRa.IsChecked.GetValueOrDefault(); }
            set { chkSendToMelreRa.IsChecked = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gives the item the profile and a fresh attribute set from its definition (a new drawer
        /// takes the profile of its cabinet this way).
        /// </summary>
        public void LoadProfile(AldenoProfile profile)
        {
            if (_profileInfo == null || profile == null)
                return;

            _profileInfo.Profile = profile;
            _profileInfo.Attributes = profile.Attributes != null ? profile.Attributes.ConvertAll(a => new AldenoAttributeModel(a)) : new List<AldenoAttributeModel>();
            LoadDataForItem();
        }

        /// <summary>
        /// Shows the item's current name, profile and attribute values.
        /// </summary>
        public void LoadDataForItem()
        {
            DataContext = _profileInfo;
            RefreshAttributes();
            SelectItemProfile();
            SetErrorText(string.Empty);
        }

        /// <summary>
        /// The profile stays the one the item has; only the values can be edited.
        /// </summary>
        public void DisableChangingProfile()
        {
            cmbProfiles.IsEnabled = false;
        }

        /// <summary>
        /// The name (when shown) must be a safe Windows name and, with CheckDuplicateName, unused
        /// beside the item; a profile must be chosen and every required attribute needs a value.
        /// The first failure is shown and false returned.
        /// </summary>
        public bool IsInfoValid()
        {
            SetErrorText(string.Empty);
            if (_profileInfo == null)
                return false;

            if (ShowNameField)
            {
                string name = (_profileInfo.DisplayName ?? string.Empty).Trim();
                string error = name.Length == 0 ? "Please enter a name." : DirectoryExt.IsWindowsSafeName(name, IsFile);
                if (string.IsNullOrEmpty(error) && CheckDuplicateName && DuplicateNameExists(name))
                {
                    error = "An item with this name already exists here.";
                }
                if (!string.IsNullOrEmpty(error))
                {
                    SetErrorText(error);
                    return false;
                }
                _profileInfo.DisplayName = name;
            }

            if (_profileInfo.Profile == null)
            {
                SetErrorText("Please select a profile.");
                return false;
            }

            if (_profileInfo.Attributes != null)
            {
                AldenoAttributeModel missing = _profileInfo.Attributes.FirstOrDefault(a => a.Required && string.IsNullOrWhiteSpace(a.Value));
                if (missing != null)
                {
                    SetErrorText(string.Format("Please enter a value for {0}.", missing.DisplayName));
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Private Methods

        private void UpdateOptionVisibility()
        {
            chkApplyToAllItems.Visibility = _showApplyToAllItems ? Visibility.Visible : Visibility.Collapsed;
            chkSendToMelreRa.Visibility = (_isFile && !_itemsAreBeingDraggedIntoACabinet) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void RefreshAttributes()
        {
            icAttributes.ItemsSource = null;
            icAttributes.ItemsSource = _profileInfo != null ? _profileInfo.Attributes : null;
        }

        private void SelectItemProfile()
        {
            if (_profiles == null)
                return;

            _selectingProfile = true;
            cmbProfiles.ItemsSource = _profiles;
            cmbProfiles.SelectedItem = (_profileInfo != null && _profileInfo.Profile != null) ? _profiles.FirstOrDefault(p => p.ProfileID == _profileInfo.Profile.ProfileID) : null;
            _selectingProfile = false;
        }

        private void LoadProfiles()
        {
            Task.Factory.StartNew(() =>
            {
                List<AldenoProfile> profiles = null;
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        profiles = client.DocGetAllProfiles();
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteException(ex);
                    }
                    catch (FaultException<AldenoServerError> se)
                    {
                        AldenoUtil.RunServerErrorHandler(se.Detail);
                    }
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _profiles = profiles ?? new List<AldenoProfile>();
                    SelectItemProfile();
                }));
            });
        }

        /// <summary>
        /// A drawer is looked up by name in its cabinet, anything else by name under its parent;
        /// the item itself does not count. A server failure counts as no duplicate.
        /// </summary>
        private bool DuplicateNameExists(string name)
        {
            DocModelBase model = _profileInfo as DocModelBase;
            if (model == null || model.Doc == null)
                return false;

            AldenoDoc doc = model.Doc;
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    AldenoDoc existing = doc.ParentID > 0
                        ? client.DocGetDocByNameAndParentId(name, doc.ParentID)
                        : client.DocGetDrawerByNameAndCabinetId(name, doc.CabinetID);
                    return existing != null && existing.DocID != doc.DocID;
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> se)
                {
                    AldenoUtil.RunServerErrorHandler(se.Detail);
                }
            }
            return false;
        }

        private void SetErrorText(string error)
        {
            txtError.Text = error;
            txtError.Visibility = string.IsNullOrWhiteSpace(error) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Close(bool result)
        {
            CloseOutAction(result);
            DialogClosing();
        }

        #endregion

        #region Event Handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_profiles == null)
                LoadProfiles();
        }

        private void ProfileInfo_AttributesChanged()
        {
            Dispatcher.BeginInvoke(new Action(RefreshAttributes));
        }

        /// <summary>
        /// A profile chosen by the user replaces the item's profile and loads its attributes.
        /// </summary>
        private void cmbProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AldenoProfile selected = cmbProfiles.SelectedItem as AldenoProfile;
            if (_selectingProfile || selected == null || _profileInfo == null)
                return;
            if (_profileInfo.Profile != null && _profileInfo.Profile.ProfileID == selected.ProfileID)
                return;

            _profileInfo.Profile = selected;
            _profileInfo.LoadProfileData(true);
            RefreshAttributes();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsInfoValid())
                return;

            if (SaveToServer)
            {
                _profileInfo.SaveProfileData();
            }
            Close(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }

        #endregion

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Profile"; }
            set { }
        }

        #endregion
    }
}
