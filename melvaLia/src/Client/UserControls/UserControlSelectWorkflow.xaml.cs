/*
 * A WPF control that lets the user pick one workflow from a list, filtered by an option given at
 * construction. When the control loads, a background task calls WorkflowModel.LoadAllWorkflows and
 * then posts the filtering, list binding and status update back to the UI thread. OK or a
 * double-click on the list raises CloseOutAction with true only when an item is selected, and
 * Cancel raises it with false. The caller reads the choice through SelectedWorkflow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;

using System.Windows.Threading;
using System.Threading.Tasks;
using weldeRel;
using melvaLia;
using melvaLia.GUI;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlSelectWorkflow.xaml
    /// </summary>
    public partial class UserControlSelectWorkflow : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        /// <summary>
        /// Set only by the parameterized constructor; with the parameterless one it keeps the
        /// enum's default value, which the switch in LoadWorkflows matches against.
        /// </summary>
        private SelectWorkflowOptions _option;

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor 
        /// </summary>
        public UserControlSelectWorkflow()
        {
            InitializeComponent();
            Loaded += UserControlSelectWorkflow_Loaded;
        }
        /// <summary>
        /// Constructor with the option that filters the listed workflows
        /// </summary>
        /// <param name="option"></param>
        public UserControlSelectWorkflow(SelectWorkflowOptions option) : this()
        {
            // Assigned after this() has run, but Loaded fires only after construction, so
            // LoadWorkflows always sees this value.
            _option = option;
        }
        #endregion CONSTRUCTOR

        #region METHODS
        private bool IsSelectionValid()
        {
            if (SelectedWorkflow == null)
            {
                SetErrorText("Please select a workflow");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Loads list of workflows.
        /// </summary>
        private void LoadWorkflows()
        {
            // Runs on the background task started from the Loaded handler; the rest is posted to
            // the Dispatcher because the list box and status text belong to the UI thread.
            WorkflowModel.LoadAllWorkflows();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                IEnumerable<WorkflowModel> list = null;
                switch (_option)
                {
                    case SelectWorkflowOptions.ShowAll:
                        list = WorkflowModel.AllWorkflows;
                        break;
                    case SelectWorkflowOptions.ShowOnlyWhenStartingActionIsStore:
                        // A workflow without a starting action is treated as an NA action, so it
                        // never counts as STORE: it is left out here and kept by the NotStore case
                        // below.
                        list = WorkflowModel.AllWorkflows.
                            Where(w => (w.StartingAction ?? new WorkflowActionModel(weldeRel.Data.WorkflowActionType.NA)).Type == weldeRel.Data.WorkflowActionType.STORE);
                        break;
                    case SelectWorkflowOptions.ShowOnlyWhenStartingActionIsNotStore:
                        list = WorkflowModel.AllWorkflows.
                            Where(w => !((w.StartingAction ?? new WorkflowActionModel(weldeRel.Data.WorkflowActionType.NA)).Type == weldeRel.Data.WorkflowActionType.STORE));
                        break;
                }

                lbxWorkflows.ItemsSource = list;
                // Preselecting the first item lets OK be pressed at once; with an empty list
                // nothing is selected, SelectedWorkflow stays null and OK shows the error instead.
                lbxWorkflows.SelectedIndex = 0;
                        
                // Count() enumerates the filtered sequence again. For example, with three matching
                // workflows the status text is hidden, and with none it stays visible with the
                // message below.
                if (list.Count() > 0)
                {
                    txtStatus.Visibility = Visibility.Hidden;
                }
                else
                {
                    txtStatus.Text = "No workflows available.";
                }
            }));
        }
        /// <summary>
        /// Set error text.
        /// </summary>
        /// <param name="error"></param>
        private void SetErrorText(string error)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Null or empty text collapses the error line and any other text shows it; posting
                // through the Dispatcher lets this be called from any thread.
                txtError.Visibility = string.IsNullOrEmpty(error) ? Visibility.Collapsed : Visibility.Visible;
                txtError.Text = error;
            }));
        }
        #endregion METHODS

        /// <summary>
        /// Occurs on startup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControlSelectWorkflow_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading on a pool thread keeps the UI responsive while the workflows are fetched.
            Task.Factory.StartNew(LoadWorkflows);
        }

        /// <summary>
        /// Canceled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(false);
        }

        /// <summary>
        /// Occurs when the OK button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {            
            // Fails only when nothing is selected, in which case the error text is shown and the
            // control stays open.
            if (IsSelectionValid())
            {
                CloseOutAction(true);
            }
        }

        /// <summary>
        /// Occurs when an item is double clicked in list of workflows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbxWorkflows_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (IsSelectionValid())
            {
                CloseOutAction(true);
            }
        }

        #region PROPERTIES
        /// <summary>
        /// Selected workflow
        /// </summary>
        public WorkflowModel SelectedWorkflow
        {
            get
            {
                // The as cast yields null when no item is selected or the item is not a
                // WorkflowModel.
                return lbxWorkflows.SelectedItem as WorkflowModel;
            }
        }

        /// <summary>
        /// Action out to main.
        /// </summary>
        public event Action<bool> CloseOutAction = (b) => { };
        #endregion PROPERTIES


        protected virtual void Changed(string propertyName)
        {
            // Copying the handler to a local means a subscriber removed between the check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Property changed.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
        #endregion INotifyPropertyChanged Members

        #region IClosableInPage Members
        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Select Workflow"; }
            // The setter ignores its value, so Title always reads "Select Workflow".
            set {  }
        }
        #endregion IClosableInPage Members
    }
}
