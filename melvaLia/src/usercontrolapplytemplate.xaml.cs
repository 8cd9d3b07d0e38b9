/*
 * A WPF control that applies templates to a directory node. Its second constructor instead
 * previews a given template list on a stand-alone root, with the action buttons hidden. Each
 * change in the template selection rebuilds one root entry in JustFolders by merging the selected
 * templates' folders and suggested names. The folder selected in the tree feeds the
 * predefined-words list. ButtonManager dispatches on the button name to create, edit, preview,
 * apply or close. Applying may first pass through the preview dialog, then runs
 * ActiveNode.ApplyTemplates on a BackgroundWorker behind a wait overlay, refreshes the node and
 * raises CloseOutAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using weldeRel.Data;
using weldeRel.GUI;
using System.ComponentModel;
using System.Collections.ObjectModel;
using weldeRel.Data.FolderTemplates;
using weldeRel.Ext;
using weldeRel.Settings;
using melvaLia.GUI.Client;
using melvaLia.GUI.Client.Utilities;


namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlApplyTemplate.xaml
    /// </summary>
    public partial class UserControlApplyTemplate : UserControl, IClosableInPageControl
    {
        public AldenoDirectoryModel ActiveNode { get; set; }
        public Window CurentWindow { get; set; }


        // Template Items
        private ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView> _justFolders = new ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView>();

        public UserControlApplyTemplate(AldenoDirectoryModel activeNode)
        {
            InitializeComponent();
            ActiveNode = activeNode;

            // The root is named after the node. AviableTemplateSelectionChanged replaces it with a
            // fresh root of the same name each time the selection changes.
            AldenoTemplateFolderTreeViewApplyDialogView item = new AldenoTemplateFolderTreeViewApplyDialogView(ActiveNode.DisplayName);
            item.IsExpanded = true;
            _justFolders.Add(item);
            TemplateTreeView.DataContext = this;
        }
        
        public UserControlApplyTemplate(List<AldenoTemplateModel> decorators)
        {
            //We'll create template preview, thus needed DataContext is template decorators
            AldenoDirectoryModel node = new AldenoDirectoryModel(new AldenoDirectory() { DisplayName = "root", CabinetID = -1 });
            ActiveNode = node;
            // The given templates become the active list of a node that exists only for this
            // preview, so the list box shows exactly them.
            node.SetActiveTemplates(decorators);

            InitializeComponent();

            // In preview mode only the cancel button stays visible, and it is relabelled Close.
            btnApplyTemplateApply.Visibility = Visibility.Collapsed;
            btnApplyTemplateNew.Visibility = Visibility.Collapsed;
            btnApplyTemplatePreview.Visibility = Visibility.Collapsed;
            btnApplyTemplateEdit.Visibility = Visibility.Collapsed;
            btnApplyTemplateCancel.Content = "Close";

            AldenoTemplateFolderTreeViewApplyDialogView i = new AldenoTemplateFolderTreeViewApplyDialogView("root");
            i.IsExpanded = true;
            _justFolders.Add(i);
            TemplateTreeView.DataContext = this;
        }

        public ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView> JustFolders
        {
            get { return _justFolders; }
        }

        void OnLoad(object sender, RoutedEventArgs e)
        {
            if (ActiveNode != null)
            {
                // The template list is bound to the node only once the control has loaded. If the
                // node has no active templates, the user gets an informational message box.
                listboxAviableTemplateDisplay.DataContext = ActiveNode;
                if (ActiveNode.ActiveTemplates.Count < 1)
                {
                    MessageBox.Show(CurentWindow, StringExt.GetStringFromResource("UserControlApplyTemplateOnLoadMessageBox"), Application.Current.MainWindow.Title, MessageBoxButton.OK);
                }
            }
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;
        void CallClosing()
        {
            if (CloseOutAction != null)
                CloseOutAction(true);
        }

        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("ApplyTemplateTitle");
            }
            set
            {

            }
        }

        #endregion

        private void ButtonManager(object sender, RoutedEventArgs e)
        {
            AldenoTemplateModel templateFolderCollection = null;
            string editText = string.Empty;
            // This stays false for the Preview button, so that case opens the preview dialog in
            // preview mode, not apply mode.
            bool applyMode = false;
            switch ((sender as Button).Name)
            {
                case "btnApplyTemplateNew":
                    // The new template joins the active list before the editor opens, so it shows
                    // in the list box even while it is being edited.
                    templateFolderCollection = new AldenoTemplateModel(new Template(), ActiveNode.CabID){LibraryID = 2};
                    ActiveNode.ActiveTemplates.Add(templateFolderCollection);
                    editText = StringExt.GetStringFromResource("ButtonManagerNewTemplateTitle");
                    EditTemplates(templateFolderCollection, editText);
                    break;
                case "btnApplyTemplateEdit":
                    // Edit is enabled only when exactly one template is selected, so SelectedItem
                    // is that single template.
                    templateFolderCollection = listboxAviableTemplateDisplay.SelectedItem as AldenoTemplateModel;
                    editText = StringExt.GetStringFromResource("ButtonManagerEditTemplateTitle");
                    EditTemplates(templateFolderCollection, editText);
                    break;
                case "btnApplyTemplateCancel":
                    CallClosing();
                    break;
                case "btnApplyTemplatePreview":
                    PreviewTemplate(applyMode);
                    break;
                case "btnApplyTemplateApply":
                    if (listboxAviableTemplateDisplay.SelectedItems.Count == 0)
                    {
                        MessageBox.Show(StringExt.GetStringFromResource("ApplyTemplateSelectTemplate"), StringExt.GetStringFromResource("ApplyTemplateNoTemplateSelected"));
                        break;
                    }
                    applyMode = false;
                    // When the preview setting is on, the templates are applied only if the
                    // preview dialog reports that the user chose Apply. Otherwise they are applied
                    // at once.
                    if (UserSettings.Instance.ShowTemplatePreviewOnApply)
                    {
                        if (PreviewTemplate(true))
                            applyMode = true;
                    }
                    else
                        applyMode = true;

                    if (applyMode) ApplyTemplates();

                    break;
            }
        }

        private void EditTemplates(AldenoTemplateModel template, string editText)
        {
            // The template's own LibraryID tells the editor which library it belongs to.
            TemplatesUtility.EditTemplate(template.LibraryID, template, editText);
            //We need to clear access method, because Template could be changed
            ActiveNode.GetActiveTemplates();
        }

        /// <summary>
        /// Shows PreviewTemplate dialog, that may be opened in apply or preview mode
        /// </summary>
        /// <param name="applyMode"></param>
        /// <returns>True if user clicked Apply</returns>
        private bool PreviewTemplate(bool applyMode)
        {
            // The preview gets the first JustFolders entry, which is the merged root built from
            // the current selection. Its result is read after the modal dialog returns.
            UserControlTemplatePreview preview = new UserControlTemplatePreview(ActiveNode, _justFolders.First(), applyMode) { CurentWindow = CurentWindow };
            WindowModalDialog dlg = new WindowModalDialog(preview, StringExt.GetStringFromResource("userControlApplyTemplatePreviewTEmplateTitle")) { MaxHeight = 500 };
            dlg.ShowDialog(CurentWindow);
            return preview.AldenoApplyTemplate;
        }

        private void ApplyTemplates()
        {
            // Index 0 of the permissions combo box means permissions are overwritten. Any other
            // index passes false.
            bool overwritePermissions = this.cbxApplyPermisionsMethod.SelectedIndex == 0;
            this.SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlApplyTemplateStatus"), true);

            // Ids are gathered on the UI thread before the worker starts, because WPF controls
            // such as the list box cannot be read from the worker thread.
            List<long> Tids = new List<long>();
            foreach (AldenoTemplateModel tpl in this.listboxAviableTemplateDisplay.SelectedItems)
            { Tids.Add(tpl.TemplateId); }

            // APPLY!Part
            BackgroundWorker _applyTemplateWorker = new BackgroundWorker();
            _applyTemplateWorker.DoWork += (s, e) =>
            {
                // Runs on a thread-pool thread. An exception here is passed to RunWorkerCompleted
                // through e.Error, which is shown to the user and keeps the dialog open.
                ActiveNode.ApplyTemplates(Tids, overwritePermissions);
            };
            // RunWorkerCompleted runs on the UI thread when the worker is created there, so
            // Refresh and closing can touch the UI. On success the wait overlay is not hidden,
            // but the dialog closes.
            _applyTemplateWorker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    this.SetWaitDialogStatus(string.Empty, false);
                    MessageBox.Show(CurentWindow, e.Error.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK);
                    return;
                }
                ActiveNode.Refresh();
                this.CallClosing();
            };
            _applyTemplateWorker.RunWorkerAsync();
        }

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            // A progress of -1 means indeterminate, so the animated GIF is shown and the progress
            // bar stays hidden.
            SetWaitDialogStatus(statusText, -1, show);
        }

        private void SetWaitDialogStatus(string statusText, int progress, bool show)
        {
            // BeginInvoke queues the update on the UI thread, so this can be called from any
            // thread, but the change is applied asynchronously.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                //Show animation if there are fewer than 3 children
                if (show && spnlWaitContent.Children.Count < 3 && progress < 0)
                {
                    // The GIF becomes the third child, at index 2. With two fixed children, the
                    // first call adds it and a repeat call finds three children and adds nothing.
                    // Hiding, or reporting a positive progress, removes index 2 again.
                    spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));
                }
                else if (!show || progress > 0)
                {
                    if (spnlWaitContent.Children.Count > 2)
                    {
                        spnlWaitContent.Children.RemoveAt(2);
                    }
                }

                pgbWaitStatus.Visibility = progress > 0 ? Visibility.Visible : Visibility.Collapsed;
                // Values outside 0 to 100 show as 0. For example, -1 and 150 both set the bar to
                // 0.
                pgbWaitStatus.Value = progress >= 0 && progress <= 100 ? progress : 0;
                this.waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                this.txtWaitStatus.Text = statusText;
            }));
        }

        // event handlers
        private void AviableTemplateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The tree is rebuilt from scratch on every selection change, because the merged root
            // depends on all the selected templates together.
            _justFolders.Clear();
            AldenoTemplateFolderTreeViewApplyDialogView item = new AldenoTemplateFolderTreeViewApplyDialogView(ActiveNode.DisplayName);
            item.IsExpanded = true;
            _justFolders.Add(item);

            btnApplyTemplateEdit.IsEnabled = (listboxAviableTemplateDisplay.SelectedItems.Count == 1);

            // Templates are merged in selection order. Defined-name children become suggested
            // names on the root, folder children become subfolders, and other node kinds are
            // skipped.
            foreach (object template in listboxAviableTemplateDisplay.SelectedItems)
            {
                foreach (BasicTreeViewBase child in (template as AldenoTemplateModel).ChildNodes)
                {
                    if (child is AldenoTemplateDefinedNameTreeViewView)
                    {
                        item.AddSuggestedName(child.DisplayName);
                    }
                    else if (child is AldenoTemplateFolderTreeViewView)
                    {
                        item.AddFolder(child as AldenoTemplateFolderTreeViewView);
                    }
                }
            }
        }

        private void treeViewSelectedItemChange(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            AldenoTemplateFolderTreeViewApplyDialogView selectedNode = TemplateTreeView.SelectedItem as AldenoTemplateFolderTreeViewApplyDialogView;
            // The predefined-words list follows the tree selection. It gets null when the selected
            // item is not an apply-dialog folder view.
            listboxPreDefinedWordsDisplay.DataContext = selectedNode;
        }
    }
}
