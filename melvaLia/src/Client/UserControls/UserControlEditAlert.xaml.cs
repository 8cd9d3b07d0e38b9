/*
 * Lets a user create or edit an alert: a title, a date chosen either as an offset from now or in a
 * date picker, a message with recipients, and an optional workflow plus the user to assign it to.
 * The constructors set up Alert and the page title, and the Loaded event then fills the controls:
 * the date picker and the embedded recipient editor on the UI thread, and the workflow and
 * assignee lists on two background tasks that hand their results back through the Dispatcher.
 * Saving first runs IsInfoValid. SaveAndClose then copies the recipients, the workflow choices
 * and, for template alerts, the date offset back into Alert and raises CloseOutAction with true.
 * Cancelling raises it with false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;


namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlEditAlert.xaml
    /// </summary>
    public partial class UserControlEditAlert : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        #region Public Properties

        /// <summary>
        /// The setter raises PropertyChanged only when a different instance is assigned, so
        /// assigning the same alert again raises nothing.
        /// </summary>
        public AldenoAlertModel Alert
        {
            get { return _alert; }
            set
            {
                if (_alert != value)
                {
                    _alert = value;
                    Changed("Alert");
                }
            }
        }

        private AldenoAlertModel _alert;

        #endregion Public Properties

        #region Event Handler

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires when the page closes
        /// </summary>
        /// <param name="true for save, false for cancel "></param>
        public event Action<bool> CloseOutAction = b => { };

        #endregion Event Handler

        #region Constructors

        /// <summary>
        /// Builds a page for a new, empty alert. Loading the date, recipients and lists is left to
        /// the Loaded handler, so the alert-taking constructor, which chains here, can replace
        /// Alert first.
        /// </summary>
        public UserControlEditAlert()
        {
            InitializeComponent();
            DataContext = this;

            // Keeps the entry for the user that started the workflow out of the recipient choices.
            // It must be set before the recipient editor loads its users, which happens later in
            // LoadInitialData.
            ucMessages.ShowStartingWorkflowUser = false;

            Title = "New Alert";
            Alert = new AldenoAlertModel();

            Loaded += UserControlEditAlert_Loaded;
            cmbDateSelect.SelectionChanged += cmbDateSelect_SelectionChanged;
        }

        /// <summary>
        /// The title check runs against the passed alert, so an alert with Id 0 that is not a
        /// template with a positive offset still shows "New Alert".
        /// </summary>
        public UserControlEditAlert(AldenoAlertModel alert, bool showWorkflowSelection) : this()
        {            
            Alert = alert;
            Title = IsAlertExisting() ? "Edit Alert" : "New Alert";

            // The workflow group is shown only when the caller asks for it and the server setting
            // enables workflows; otherwise it is collapsed.
            gbxWorkflow.Visibility = showWorkflowSelection && ServerSettings.Instance.KeyEnabledWorkflow ?
                                                              Visibility.Visible :
                                                              Visibility.Collapsed;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Runs on every change of cmbDateSelect and writes the resulting date into the picker.
        /// Relative choices are computed from the clock at the moment of selection, not at save
        /// time.
        /// </summary>
        private void UpdateSelectedDate()
        {
            // The cast assumes AlertDateSelectionType values follow the item order in
            // cmbDateSelect: index 0 is NA, 1 is Custom, 2 is OneHour and so on.
            var selectionType = (AlertDateSelectionType) cmbDateSelect.SelectedIndex;

            // Hidden first so every choice except Custom leaves the picker collapsed; NA also
            // keeps the previous value.
            ShowHideDateTimePicker(false);

            switch (selectionType)
            {
                    // Custom date and time
                case AlertDateSelectionType.Custom:
                    ShowHideDateTimePicker(true);
                    break;

                    // Add number of these
                case AlertDateSelectionType.OneHour:
                    dtpCustomDateTime.Value = DateTime.Now.AddHours(1);
                    break;
                case AlertDateSelectionType.OneDay:
                    dtpCustomDateTime.Value = DateTime.Now.AddDays(1);
                    break;
                case AlertDateSelectionType.TwoDays:
                    dtpCustomDateTime.Value = DateTime.Now.AddDays(2);
                    break;
                case AlertDateSelectionType.OneWeek:
                    dtpCustomDateTime.Value = DateTime.Now.AddDays(1.0 * 7);
                    break;
                case AlertDateSelectionType.TwoWeeks:
                    dtpCustomDateTime.Value = DateTime.Now.AddDays(2.0 * 7);
                    break;
                // AddMonths clamps to the end of the target month, so one month from 31 January
                // gives the last day of February, with the time of day kept.
                case AlertDateSelectionType.OneMonth:
                    dtpCustomDateTime.Value = DateTime.Now.AddMonths(1);
                    break;
                case AlertDateSelectionType.TwoMonths:
                    dtpCustomDateTime.Value = DateTime.Now.AddMonths(2);
                    break;
                case AlertDateSelectionType.ThreeMonths:
                    dtpCustomDateTime.Value = DateTime.Now.AddMonths(3);
                    break;
                case AlertDateSelectionType.SixMonths:
                    dtpCustomDateTime.Value = DateTime.Now.AddMonths(6);
                    break;
                case AlertDateSelectionType.OneYear:
                    dtpCustomDateTime.Value = DateTime.Now.AddYears(1);
                    break;
            }
        }

        private void ShowHideDateTimePicker(bool show)
        {
            dtpCustomDateTime.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void LoadInitialData()
        {
            // The picker is seeded before Custom is selected below, because choosing Custom only
            // shows the picker and sets no value, so the alert's stored date stays visible.
            dtpCustomDateTime.Value = Alert.Date;

            if (IsAlertExisting())
            {
                // Custom date is set by default.
                cmbDateSelect.SelectedIndex = (int) AlertDateSelectionType.Custom;
            }

            // The message XML must be applied before recipients are loaded, because the load step
            // reads the recipient ids that this call places on the editor's action and preselects
            // them.
            ucMessages.SetMessageAndRecipients(Alert.MessageAndRecipientsXml);
            ucMessages.LoadSendMessageRecipients();

            // Both lists load on thread-pool tasks with no order between them. Each hands its
            // result to the UI thread through Dispatcher.BeginInvoke, so the combos may fill after
            // the page is already shown.
            Task.Factory.StartNew(LoadWorkflows);
            Task.Factory.StartNew(LoadWorkflowUser);
        }

        private bool IsAlertExisting()
        {
            // An alert is existing when it has a positive Id, or when it is a template whose
            // stored offset is positive. A template saved one day ahead holds about
            // 864,000,000,000 ticks and qualifies; a fresh template with 0 ticks does not.
            return Alert.Id > 0 || (Alert.IsTemplateAlert && Alert.DateDifferenceTicks > 0);
        }

        private void LoadWorkflows()
        {
            // LoadAllWorkflows is called before AllWorkflows is read. Workflows whose
            // IsStoreStartingAction returns true are left out.
            WorkflowModel.LoadAllWorkflows();

            var workflows = new List<WorkflowModel>(WorkflowModel.AllWorkflows.Where(w => !w.IsStoreStartingAction()));

            // This placeholder with Id -1 sits at index 0, which IsInfoValid treats as no workflow
            // chosen. It is selected when Alert.WorkflowId matches no listed workflow.
            var selectWorkflow = new WorkflowModel(new Workflow
            {
                Id = -1,
                Name = "Select workflow..."
            });
            workflows.Insert(0, selectWorkflow);

            var selectedWorkflow = workflows.FirstOrDefault(w => w.Id == Alert.WorkflowId) ?? selectWorkflow;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                cmbWorkflows.ItemsSource = workflows;
                cmbWorkflows.SelectedItem = selectedWorkflow;
            }));
        }

        /// <summary>
        /// Fills the assignee combo with the server's active users, sorted, behind a placeholder
        /// with UserID -1 at index 0. A missing endpoint is only logged and leaves the combo empty;
        /// a server fault goes to the shared error handler.
        /// </summary>
        private void LoadWorkflowUser()
        {
            using (var proxy = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var users = new List<AldenoUser>(proxy.UserGetList(GetUserOptions.ActiveUsers, false));
                    var userModels = users.ConvertAll(u => new AldenoUserModel(u));
                    userModels.Sort();

                    var selectUser = new AldenoUserModel(new AldenoUser
                    {
                        UserID = -1,
                        Name = "Select user to assign to..."
                    });
                    userModels.Insert(0, selectUser);

                    // Falls back to the placeholder when the alert's assignee is not among the
                    // active users.
                    var selectedAssignUser = userModels.Find(u => u.User.UserID == Alert.WorkflowAssignUserId) ?? selectUser;

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        cmbWorkflowAssignUser.ItemsSource = userModels;
                        cmbWorkflowAssignUser.SelectedItem = selectedAssignUser;
                    }));
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (proxy != null)
                    {
                        proxy.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Called only after IsInfoValid passes. Recipients are saved into the editor's action
        /// first, because GetMessageAndRecipients builds its XML from that action's recipient ids.
        /// </summary>
        private void SaveAndClose()
        {
            ucMessages.SaveSendMessageRecipients();
            Alert.MessageAndRecipientsXml = ucMessages.GetMessageAndRecipients();

            // The type checks skip a combo that has no selection. Picking a placeholder stores its
            // -1 id.
            if (cmbWorkflows.SelectedItem is WorkflowModel) Alert.WorkflowId = ((WorkflowModel) cmbWorkflows.SelectedItem).Id;
            if (cmbWorkflowAssignUser.SelectedItem is AldenoUserModel) Alert.WorkflowAssignUserId = ((AldenoUserModel) cmbWorkflowAssignUser.SelectedItem).User.UserID;

            // Template alerts keep their date as an offset from now: a date two hours ahead stores
            // about 72,000,000,000 ticks. Validation has already required a future date, so the
            // offset is positive and IsAlertExisting later reports true.
            if (Alert.IsTemplateAlert)
            {
                Alert.DateDifferenceTicks = (Alert.Date - DateTime.Now).Ticks;
            }

            // CloseOutAction starts with an empty handler, so raising it needs no null check.
            CloseOutAction(true);
        }

        /// <summary>
        /// Validates the info on the alert
        /// </summary>
        /// <returns>If the info is valid</returns>
        private bool IsInfoValid()
        {
            // Checks run in order and stop at the first failure, so only one message shows at a
            // time.
            if (string.IsNullOrWhiteSpace(Alert.Title))
            {
                ShowErrorMessage("Please enter a title for this alert.");
                return false;
            }

            // Index 0 of cmbDateSelect is NA, meaning no date has been chosen.
            if (cmbDateSelect.SelectedIndex == (int) AlertDateSelectionType.NA)
            {
                ShowErrorMessage("Please select a date and time for this alert.");
                return false;
            }

            // Compares Alert.Date with the current clock at save time. For example, "one hour"
            // chosen two hours before saving now fails.
            if (Alert.Date <= DateTime.Now)
            {
                ShowErrorMessage("Please select a date and time in the future.");
                return false;
            }

            // A chosen workflow (any index other than the placeholder at 0) requires a chosen
            // assignee other than the placeholder.
            if (cmbWorkflows.SelectedIndex != 0 && cmbWorkflowAssignUser.SelectedIndex == 0)
            {
                ShowErrorMessage("Please select a user to assign the workflow to.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows an error message at the bottom of the page
        /// </summary>
        /// <param name="errorText"></param>
        private void ShowErrorMessage(string errorText)
        {
            // Empty or whitespace text hides the error line.
            txtError.Visibility = string.IsNullOrWhiteSpace(errorText) 
                                  ? Visibility.Collapsed 
                                  : Visibility.Visible;
            txtError.Text = errorText;
        }

        #endregion Methods
        
        /// <summary>
        /// Deferred to Loaded so that the controls and the final Alert from either constructor are
        /// in place.
        /// </summary>
        private void UserControlEditAlert_Loaded(object sender, RoutedEventArgs e)
        {
            LoadInitialData();
        }

        private void btnSaveAlert_Click(object sender, RoutedEventArgs e)
        {
            if (IsInfoValid())
            {
                SaveAndClose();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(false);
        }

        private void cmbDateSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelectedDate();
        }

        private void Changed(string property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        public Window CurentWindow { get; set; }

        private string _title;

        /// <summary>
        /// Set to "New Alert" or "Edit Alert" by the constructors. The setter raises
        /// PropertyChanged only when the text changes.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    Changed("Title");
                }
            }
        }
    }
}
