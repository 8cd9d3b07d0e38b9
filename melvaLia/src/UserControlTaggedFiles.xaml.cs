/*
 * Shows a grid of tagged file models and lets the user run one batch action (email, print, save,
 * or send to MelreRa) on the rows selected in the grid. The action is chosen from a combo box that
 * is bound to Actions. The constructor wraps each AldenoFileModel in an AldenoDocDataGridView,
 * binds the resulting collection to the grid, fills the action list and makes the control its own
 * DataContext. Each action reads the selection through getSelectedFiles and hands it to
 * ClientFileManager or a routed command. After an action succeeds, PostActionCleanUP offers to
 * untag the same selected rows, which removes them from the grid and calls UnTagFile on each
 * model. The UnTagFile command works on that selection as well, and the host is told to close
 * through CloseOutAction.
 */
using weldeRel.Ext;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Infragistics.Windows.DataPresenter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using weldeRel.GUI;
using Infragistics.Windows.DataPresenter.Events;

namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlTaggedFiles.xaml
    /// </summary>
    public partial class UserControlTaggedFiles : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        #region fields

        /// <summary>
        /// Data source of the grid, so removing an item here removes its row from the grid.
        /// </summary>
        private ObservableCollection<AldenoDocDataGridView> _taggedFiles = new ObservableCollection<AldenoDocDataGridView>();
        /// <summary>
        /// Entries of the action combo box. Each entry pairs an image path, a label taken from
        /// resources and the function that DoActionButtonClick runs.
        /// </summary>
        private List<ComboBoxItemImageFunc> _actions = new List<ComboBoxItemImageFunc>();

        #endregion

        #region ctors
        public UserControlTaggedFiles(List<AldenoFileModel> tagFiles)
        {
            InitializeComponent();

            // The UnTagFile command is enabled only while at least one row is selected, because
            // CanExecuteUnTagFileCommand checks the selection.
            this.CommandBindings.Add(new CommandBinding(aldenoCommands.UnTagFile, ExecuteUnTagFileCommand, CanExecuteUnTagFileCommand));

            // Each model is wrapped for the grid; getSelectedFiles and UnTagSelectedFiles later
            // recover it through GetDoc.
            tagFiles.ForEach(c => _taggedFiles.Add(new AldenoDocDataGridView(c)));
            xamDataGridTaggedFiles.DataSource = _taggedFiles;

            // This first entry has a null function and acts as the "select an action" placeholder.
            // When it is chosen, DoActionButtonClick shows a message instead of running anything.
            Actions.Add(new ComboBoxItemImageFunc(string.Empty, StringExt.GetStringFromResource("UserControlTaggedFilesActionsSelectAction"), null));
            Actions.Add(new ComboBoxItemImageFunc("/weldeRel;component/GUI/Client/Resource/email16x16.png", StringExt.GetStringFromResource("UserControlTaggedFilesActionsEmail"), () => EmailDocuments()));
            Actions.Add(new ComboBoxItemImageFunc("/weldeRel;component/GUI/Client/Resource/print16x16.png", StringExt.GetStringFromResource("UserControlTaggedFilesActionsPrint"), () => PrintDocuments()));
            Actions.Add(new ComboBoxItemImageFunc("/weldeRel;component/GUI/Client/Resource/saveFile16x16.png", StringExt.GetStringFromResource("UserControlTaggedFilesActionsSave"), () => SaveDocuments()));
            Actions.Add(new ComboBoxItemImageFunc("/weldeRel;component/GUI/Client/Resource/MelreRa16x16.png", StringExt.GetStringFromResource("UserControlTaggedFilesActionsSendToMelreRa"), () => SendToMelreRa()));

            // The list is filled before the DataContext is set, because adding to the existing
            // list raises no change notification.
            this.DataContext = this;
        }
        #endregion

        #region private mebthods

        /// <summary>
        /// The leader text is formatted into the resource message. Answering Yes untags whatever is
        /// selected at that moment, so the selection must still be the one the action used.
        /// </summary>
        private void PostActionCleanUP(string leader)
        {
            if (MessageBox.Show(string.Format(StringExt.GetStringFromResource("UserControlTaggedFilesPostActionCleanUPMessage"), leader), StringExt.GetStringFromResource("UserControlTaggedFilesPostActionCleanUPMessageTitle"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                UnTagSelectedFiles();
        }

        /// <summary>
        /// Selected rows are collected into a separate list first, because removing rows while
        /// enumerating the grid's selection could change that selection in the middle of the loop.
        /// </summary>
        private void UnTagSelectedFiles()
        {
            List<AldenoDocDataGridView> selectedFiles = new List<AldenoDocDataGridView>();

            foreach (var item in xamDataGridTaggedFiles.SelectedItems)
            {
                var record = item as DataRecord;
                selectedFiles.Add(record.DataItem as AldenoDocDataGridView);
            }

            foreach (AldenoDocDataGridView item in selectedFiles)
            {
                // Removing the item drops its row from the grid. UnTagFile then clears the tag on
                // the underlying model.
                _taggedFiles.Remove(item);
                (item.GetDoc() as AldenoFileModel).UnTagFile();
            }
        }

        /// <summary>
        /// Each selected record's data item is unwrapped back to its AldenoFileModel. When nothing
        /// is selected, the method returns an empty list, not null.
        /// </summary>
        private List<AldenoFileModel> getSelectedFiles()
        {
            List<AldenoFileModel> fileList = new List<AldenoFileModel>();

            foreach (var item in xamDataGridTaggedFiles.SelectedItems)
            {
                var record = item as DataRecord;
                fileList.Add((record.DataItem as AldenoDocDataGridView).GetDoc() as AldenoFileModel);
            }

            return fileList;
        }

        /// <summary>
        /// Used around an action so that no second action can start and the control can't be closed
        /// while one runs.
        /// </summary>
        private void DisableButtons()
        {
            ComboBoxAction.IsEnabled = false;
            ButtonClose.IsEnabled = false;
            ButtonDoAction.IsEnabled = false;
        }

        private void EnableButtons()
        {
            ComboBoxAction.IsEnabled = true;
            ButtonClose.IsEnabled = true;
            ButtonDoAction.IsEnabled = true;
        }

        /// <summary>
        /// Returns true only when at least one row is selected and BatchEmail reports success. An
        /// empty selection shows the no-documents message. DoActionButtonClick ignores the return
        /// value.
        /// </summary>
        private bool EmailDocuments()
        {
            List<AldenoFileModel> fileList = getSelectedFiles();
            if (fileList.Count > 0)
            {
                if (weldeRel.Util.ClientFileManager.Instance.BatchEmail(fileList))
                {
                    PostActionCleanUP(weldeRel.Ext.StringExt.GetStringFromResource("UserControlTaggedFilesEmailDocumentsPostActionCleanUP"));
                    return true;
                }
            }
            else
            {
                ShowNoDocsError();
            }
            return false;
        }

        private static void ShowNoDocsError()
        {
            MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("UserControlTaggedFilesShowNoDocsError"));
        }

        /// <summary>
        /// Follows the same pattern as EmailDocuments, but first asks for a printer in a modal
        /// dialog owned by the main window.
        /// </summary>
        private bool PrintDocuments()
        {
            List<AldenoFileModel> fileList = getSelectedFiles();
            if (fileList.Count > 0)
            {
                UserControlPrinterSelection printerSelectUC = new UserControlPrinterSelection();
                Window modalWindow = new WindowModalDialog(printerSelectUC, StringExt.GetStringFromResource("UserControlTaggedFilesPrintDocumentsSelect"));
                modalWindow.Owner = Application.Current.MainWindow;
                // ShowDialog blocks until the printer dialog closes, so SelectedPrinter is read
                // only after the user has finished with it.
                modalWindow.ShowDialog();

                // Because of short-circuit evaluation, BatchPrint is never called with a null
                // printer, and a null printer also skips the cleanup prompt.
                if (printerSelectUC.SelectedPrinter != null && weldeRel.Util.ClientFileManager.Instance.BatchPrint(fileList, printerSelectUC.SelectedPrinter))
                {
                    PostActionCleanUP(StringExt.GetStringFromResource("UserControlTaggedFilesPrintDocumentsPostAction"));
                    return true;
                }
                // it's either null or the print failed
            }
            else
            {
                ShowNoDocsError();
            }
            return false;
        }

        /// <summary>
        /// The user picks a target folder in a WinForms folder browser, which the using block
        /// disposes. The cleanup prompt appears only when the dialog returns OK and BatchSave
        /// succeeds, and it shows the chosen path.
        /// </summary>
        private bool SaveDocuments()
        {
            List<AldenoFileModel> fileList = getSelectedFiles();
            if (fileList.Count > 0)
            {
                using (System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog())
                {
                    folder.RootFolder = Environment.SpecialFolder.Desktop;
                    folder.ShowNewFolderButton = true;
                    if (folder.ShowDialog() == System.Windows.Forms.DialogResult.OK && weldeRel.Util.ClientFileManager.Instance.BatchSave(fileList, folder.SelectedPath))
                    {
                        PostActionCleanUP(string.Format(StringExt.GetStringFromResource("UserControlTaggedFilesSaveDocumentsPostAction"), folder.SelectedPath));
                        return true;
                    }
                }
            }
            else
            {
                ShowNoDocsError();
            }

            return false;
        }

        private bool SendToEvrinix()
        {
            return false;
        }
        private bool SendToExistingEvrinix()
        {
            return false;
        }

        /// <summary>
        /// The file list is passed as the parameter of the routed command, which targets the main
        /// window. Execute returns nothing, so the cleanup prompt follows whenever the selection is
        /// non-empty.
        /// </summary>
        private bool SendToMelreRa()
        {
            List<AldenoFileModel> fileList = getSelectedFiles();
            if (fileList.Count > 0)
            {
                aldenoCommands.SendTaggedFilesToMelreRa.Execute(fileList, Application.Current.MainWindow);
                PostActionCleanUP(StringExt.GetStringFromResource("UserControlTaggedFilesSendToMelreRaPostAction"));
                return true;
            }
            else
            {
                ShowNoDocsError();
            }
            return false;
        }

        #endregion

        #region Tag cleanup commands

        /// <summary>
        /// Raises CloseOutAction with true and leaves closing to the host.
        /// </summary>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
                CloseOutAction(true);
        }

        /// <summary>
        /// An empty combo box selection does nothing here. The chosen function runs synchronously
        /// on the UI thread, so the buttons stay disabled for as long as the action and any dialogs
        /// it opens are running.
        /// </summary>
        private void DoActionButtonClick(object sender, RoutedEventArgs e)
        {

            ComboBoxItemImageFunc item = ComboBoxAction.SelectedItem as ComboBoxItemImageFunc;
            if (item != null)
            {
                if (item.ActionFunction != null)
                {
                    DisableButtons();
                    item.ActionFunction();
                    EnableButtons();
                }
                else
                {
                    // The placeholder entry is selected: focus goes back to the combo box and the
                    // no-action message is shown.
                    ComboBoxAction.Focus();
                    MessageBox.Show(StringExt.GetStringFromResource("UserControlTaggedFilesDoActionButtonClickNoAction"));
                    EnableButtons();
                }
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// The setter raises Changed only when a different list instance is assigned. Adding items
        /// to the current list raises no notification.
        /// </summary>
        public List<ComboBoxItemImageFunc> Actions
        {
            get
            {
                return _actions;
            }
            set
            {
                if (_actions != value)
                {
                    _actions = value;
                    Changed("Actions");
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged  implementation

        /// <summary>
        /// INotifyPropertyChanged implementation.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IClosableInPageControl implementation
        /// <summary>
        /// CloseOutAction carries a result flag, while DialogClosing carries no arguments.
        /// </summary>
        public event System.Action<bool> CloseOutAction;
        public event UserControlTaggedFiles.DialogClosingDelegate DialogClosing;

        public delegate void DialogClosingDelegate();

        /// <summary>
        /// DialogClosing is raised before CloseOutAction, and each event is raised only if it has
        /// subscribers.
        /// </summary>
        private void CallClosing(bool result)
        {
            if (DialogClosing != null)
                DialogClosing();

            if (CloseOutAction != null)
                CloseOutAction(result);
        }
        public Window CurentWindow { get; set; }
        /// <summary>
        /// The getter always reads the title from resources, and the setter discards the assigned
        /// value.
        /// </summary>
        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("TaggedFilesTitle");
            }
            set
            {
            }
        }

        #endregion

        #region aldenoCommands implementation
        /// <summary>
        /// CanExecute is recomputed from the current selection every time it is queried. Setting
        /// Handled stops the query from being routed further.
        /// </summary>
        public void CanExecuteUnTagFileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (getSelectedFiles().Count > 0);
            e.Handled = true;
        }

        /// <summary>
        /// When nothing is selected, nothing is untagged, but the command is still marked as
        /// handled.
        /// </summary>
        public void ExecuteUnTagFileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            List<AldenoFileModel> selectedFiles = getSelectedFiles();
            if (selectedFiles != null && selectedFiles.Count > 0)
                UnTagSelectedFiles();
            e.Handled = true;
        }

        #endregion
    }
}
