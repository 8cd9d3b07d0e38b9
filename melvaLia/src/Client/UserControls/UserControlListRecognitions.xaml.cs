/*
 * Lists recognitions from the server in a grid bound to the Recognitions collection, and lets the
 * user create, edit or delete them through modal edit dialogs. RefreshRecognitions shows a wait
 * overlay that also disables the main panel. GetRecognitionsFromServer then clears and refills the
 * collection on a worker task, touching it only through the Dispatcher. A create dialog that
 * closes with true triggers a full reload. Editing passes the selected model itself and does not
 * reload, and deleting removes the row locally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;

using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using weldeRel.Commands;
using weldeRel.Classes.Data;
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlListRecognitions : UserControl, IClosableInPageControl
    {
        // Events
        public event Action<bool> CloseOutAction = (b) => { };

        // Members
        public ObservableCollection<AldenoRecognitionModel> Recognitions { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public UserControlListRecognitions()
        {
            // This code never replaces the instance; it only clears and refills it, so bindings to
            // the collection stay attached.
            Recognitions = new ObservableCollection<AldenoRecognitionModel>();
            // Pointing DataContext at the control itself lets XAML bindings reach Recognitions. It
            // is set before InitializeComponent so the collection exists when bindings are
            // created.
            this.DataContext = this;

            InitializeComponent();

            // The first load waits for Loaded and repeats each time the control is loaded again.
            this.Loaded += new RoutedEventHandler(UserControlListRecognitions_Loaded);
        }

        // Methods

        /// <summary>
        /// Pop up an edit control to create a new instance of the object
        /// </summary>
        private void CreateNew()
        {
            // The editor gets a new list made by ToList, so later adds or removals in Recognitions
            // do not change the list it holds.
            UserControlEditRecognition new_user_control = new UserControlEditRecognition(new AldenoRecognitionModel(), Recognitions.ToList());
            new_user_control.CloseOutAction += (b) =>
                {
                    // Only a close that reports true reloads from the server. Any other close
                    // leaves the grid as it is.
                    if (b) RefreshRecognitions();
                };

            new WindowModalDialog(new_user_control).ShowDialog(Window.GetWindow(this));
        }

        /// <summary>
        /// Pop up an edit control to make changes to the highlighted instance of the object
        /// </summary>
        private void EditSelected()
        {
            // Nothing happens when no row is active.
            AldenoRecognitionModel selected_item = this.xamDataGridRecognitions.ActiveDataItem as AldenoRecognitionModel;
            if (selected_item != null)
            {
                UserControlEditRecognition edit_control = new UserControlEditRecognition(selected_item, Recognitions.ToList());
                // Modal over this control's window. No reload follows, so the grid shows whatever
                // state the editor leaves on the model.
                new WindowModalDialog(edit_control).ShowDialog(Window.GetWindow(this));
            }
        }

        /// <summary>
        /// Delete the highlighted instance of the object.
        /// </summary>
        private void DeleteSelected()
        {
            // Confirmation is asked before the active row is checked, so with no active row the
            // user is asked and then nothing is deleted.
            if (MessageBoxResult.Yes == MessageBox.Show(Window.GetWindow(this), StringExt.GetStringFromResource("PermanentlyDeleteRecognitionQuestion"), StringExt.GetStringFromResource("ConfirmDelete"), MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                AldenoRecognitionModel selected_item = this.xamDataGridRecognitions.ActiveDataItem as AldenoRecognitionModel;
                if (selected_item != null)
                {
                    // The model's own Delete runs first; only then does the row leave the
                    // collection. The list is not reloaded from the server.
                    selected_item.Delete();
                    Recognitions.Remove(selected_item);
                }
            }
        }

        /// <summary>
        /// Start a call to the server to refresh the objects
        /// </summary>
        public void RefreshRecognitions()
        {
            // The overlay is queued before the task starts, so it appears ahead of any result.
            SetWaitDialogStatus(true);
            Task.Factory.StartNew(GetRecognitionsFromServer);
        }

        /// <summary>
        /// Get objects from the server
        /// </summary>
        private void GetRecognitionsFromServer()
        {
            // Invoke waits until the collection is empty before the server call starts. After a
            // caught error it stays empty.
            this.Dispatcher.Invoke((Action)(() => { Recognitions.Clear(); }));
            using (var serverTasksClient = this.GetServerTaskClient())
            {
                try
                {
                    var recognitions = serverTasksClient.DocGetAllRecognitions(true);
                    // Items are added on the UI thread, in the order the server returned them,
                    // because the grid is bound to this collection.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        foreach (var item in recognitions)
                        {
                            Recognitions.Add(new AldenoRecognitionModel(item));
                        }
                    }));
                }
                catch (EndpointNotFoundException ex)
                {
                    // An unreachable server is only logged, and the list is left empty.
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
            }
            // Sits outside the using block, so it runs after success or a caught exception. Any
            // other exception ends the task before this line.
            SetWaitDialogStatus(false);
        }

        /// <summary>
        /// Adjust display of wait dialog
        /// </summary>
        private void SetWaitDialogStatus(bool show)
        {
            // The animated image is the second child of spnlWaitContent, and the Count < 2 check
            // keeps at most one. pnlMain is disabled while the overlay shows, so the list takes no
            // input during a load.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (show && this.spnlWaitContent.Children.Count < 2)
                    this.spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/melvaLia;component/GUI/Client/Resource/wait_bar.gif")));

                else if (!show && this.spnlWaitContent.Children.Count > 1)
                    this.spnlWaitContent.Children.RemoveAt(1);
                this.waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

                this.pnlMain.IsEnabled = !show;
            }));
        }

        //============================================================================
        // Event Handlers
        //============================================================================

        /// <summary>
        /// Load objects from server when this control appears
        /// </summary>
        private void UserControlListRecognitions_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshRecognitions();
        }

        /// <summary>
        /// Close pop up dialog
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(true);
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNew();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditSelected();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelected();
        }

        private void xamDataGridImports_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            if (originalSource == null) return;

            // Double clicks whose source has no DataRecordPresenter ancestor, such as clicks on
            // empty grid space, are ignored and do not open the editor.
            if (!(Infragistics.Windows.Utilities.GetAncestorFromType(originalSource, typeof(DataRecordPresenter), true) is DataRecordPresenter)) return;
            EditSelected();
        }

        /// <summary>
        /// Implement IClosableInPageControl
        /// </summary>
        public Window CurentWindow { get; set; }
        /// <summary>
        /// Read from resources on each get. The empty setter discards values assigned through
        /// IClosableInPageControl.
        /// </summary>
        public string Title { get { return StringExt.GetStringFromResource("ListRecognitions"); } set { } }
    }
}
