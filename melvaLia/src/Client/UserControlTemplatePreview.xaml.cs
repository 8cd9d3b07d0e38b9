/*
 * Previews how a folder template would lay over an existing directory. Construction stores both
 * roots and starts a background build of a merged tree. It then sets DataContext and shows either
 * the Apply/Cancel pair with the skip-preview checkbox or a single Close button, depending on
 * applyMode. The build asks the server for subfolders one directory at a time and descends only
 * into folders whose names also appear in the template. It then adds the template's top-level
 * folders and publishes the result into JustFolders on the UI thread. A wait indicator is shown
 * while the build runs. Every button raises CloseOutAction, and the caller reads
 * AldenoApplyTemplate to learn whether Apply was chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;
using UserControl = System.Windows.Controls.UserControl;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlTemplatePreview.xaml
    /// </summary>
    public partial class UserControlTemplatePreview : UserControl, IClosableInPageControl
    {
        private readonly AldenoDirectoryModel _existingRoot;
        private readonly AldenoTemplateFolderTreeViewApplyDialogView _templateRoot;
        public bool AldenoApplyTemplate { get; set; }
        public Window CurentWindow { get; set; }
        public ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView> JustFolders { get; } =
            new ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView>();


        public UserControlTemplatePreview(AldenoDirectoryModel existingRoot, AldenoTemplateFolderTreeViewApplyDialogView templateRoot, bool applyMode)
        {
            _existingRoot = existingRoot;
            _templateRoot = templateRoot;
            InitializeComponent();
            // The build runs asynchronously, so JustFolders is still empty after this call. It is
            // filled later on the UI thread, and the binding picks up the change because the
            // collection is observable.
            BuildFolderView();
            DataContext = this;
            AldenoApplyTemplate = false;

            if (applyMode)
            {
                btnTemplateApply.Visibility = Visibility.Visible;
                btnTemplateCancel.Visibility = Visibility.Visible;
                btnTemplateClose.Visibility = Visibility.Collapsed;
                checkBoxSkipPreview.Visibility = Visibility.Visible;
            }
            else
            {
                btnTemplateApply.Visibility = Visibility.Collapsed;
                btnTemplateCancel.Visibility = Visibility.Collapsed;
                btnTemplateClose.Visibility = Visibility.Visible;
                checkBoxSkipPreview.Visibility = Visibility.Collapsed;
            }
        }

        private void BuildFolderView()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += BuildTemplatePreviewOnDoWork;
            worker.RunWorkerCompleted += BuildTemplatePreviewOnRunWorkerCompleted;
            // A progress of -1 with show set to true asks for the indeterminate wait animation
            // rather than a percentage bar.
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlPreviewTemplateStatus"), -1, true);
            worker.RunWorkerAsync();
        }

        private void BuildTemplatePreviewOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread because the handler touches the wait panel. An exception
            // thrown in BuildTemplatePreviewOnDoWork arrives here as e.Error and is logged and
            // shown to the user.
            UiSyncHelper.RunInUiThread(() => 
            {
                SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlPreviewTemplateStatus"), -1, false);
                if (e.Error != null)
                {
                    DebugLogger.WriteException(e.Error);
                    MessageBox.Show(e.Error.Message);
                }
            }, true);
        }

        private void BuildTemplatePreviewOnDoWork(object sender, DoWorkEventArgs e)
        {
            // The root preview node takes the existing directory's display name and starts
            // expanded.
            var jsBase = new AldenoTemplateFolderPreviewView(_existingRoot.DisplayName) { IsExpanded = true };
            LoadExistingTree(jsBase, (AldenoDirectory)_existingRoot.Doc, _templateRoot);
            // The template's top-level folders are added only after the existing tree has been
            // loaded.
            foreach (var definedFolder in _templateRoot.ChildNodes)
            {
                jsBase.AddFolder(definedFolder);
            }
            UiSyncHelper.RunInUiThread(() => 
            {
                // The collection is cleared before the new root is added, so the view always holds
                // a single root node.
                JustFolders.Clear();
                JustFolders.Add(jsBase);
            }, true);
        }

        private void LoadExistingTree(AldenoTemplateFolderPreviewView existingPreviewNode, AldenoDirectory existingNode, AldenoTemplateFolderTreeViewApplyDialogView templateNode)
        {
            // A null template node ends the descent. An existing folder with no same-named
            // template folder is still listed by its parent, but its own subfolders are not
            // loaded.
            if (templateNode == null) return;
            foreach (var existingNodeChild in GetChildDirectories(existingNode))
            {
                var jsChild = new AldenoTemplateFolderPreviewView(existingNodeChild.DisplayName);
                existingPreviewNode.ChildNodes.Add(jsChild);
                // Matching uses exact, case-sensitive display-name equality and takes the first
                // match. For example, "Reports" does not pair with "reports".
                var definedChildNode = templateNode.ChildNodes.FirstOrDefault(n => n.DisplayName == existingNodeChild.DisplayName);
                LoadExistingTree(jsChild, existingNodeChild, definedChildNode);
            }
        }

        private List<AldenoDirectory> GetChildDirectories(AldenoDirectory doc)
        {
            // Each call opens its own client and makes one server request, so every matched folder
            // in the tree costs one round trip.
            var client = ServerTaskClientExt.GetServerTaskClient();
            using (client)
            {
                try
                {
                    var list = client.DocGetChildrenByParent(doc.DocID, true);

                    list.Files.Sort((f1, f2) => string.Compare(f1.DisplayName, f2.DisplayName, StringComparison.OrdinalIgnoreCase));
                    return list.Directories;
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("String",
                        "Failed to talk to server in GetFilesAndDirectorys");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> fe)
                {
                    AldenoUtil.RunServerErrorHandler(fe.Detail);
                }
            }
            // When the server cannot be reached or returns a fault, an empty list is returned, and
            // that branch of the preview simply has no children.
            return new List<AldenoDirectory>();
        }

        private void ButtonManager(object sender, RoutedEventArgs e)
        {
            // The Apply button is recognised by its XAML Name, so renaming it in markup would stop
            // AldenoApplyTemplate from being set.
            if (((Button)sender).Name == "btnTemplateApply")
            {
                AldenoApplyTemplate = true;
            }
            // Every button closes the page with true; whether to apply is read from
            // AldenoApplyTemplate afterwards.
            CloseOutAction?.Invoke(true);
        }

        public event Action<bool> CloseOutAction;
        public string Title
        {
            get { return StringExt.GetStringFromResource("TemplatePreviewTitle"); }
            // Values assigned to the setter are discarded; the title always comes from the
            // resource string.
            set { }
        }

        private void checkBoxSkipPreview_Checked(object sender, RoutedEventArgs e)
        {
            // The user setting is written as soon as the box is ticked, whether or not Apply is
            // then pressed.
            UserSettings.Instance.ShowTemplatePreviewOnApply = false;
        }

        private void checkBoxSkipPreview_Unchecked(object sender, RoutedEventArgs e)
        {
            UserSettings.Instance.ShowTemplatePreviewOnApply = true;
        }

        private void SetWaitDialogStatus(string statusText, int progress, bool show)
        {
            // The panel is taken to hold two fixed children, with the animated GIF as a third. The
            // Count check keeps the GIF from being added twice.
            if (show && spnlWaitContent.Children.Count < 3 && progress < 0)
            {
                var gif = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
                spnlWaitContent.Children.Add(gif);
            }
            else if (!show || progress > 0)
            {
                if (spnlWaitContent.Children.Count > 2)
                    spnlWaitContent.Children.RemoveAt(2);
            }
            pgbWaitStatus.Visibility = progress > 0 ? Visibility.Visible : Visibility.Collapsed;
            // Out-of-range values show as 0. For example, progress -1 or 150 both set the bar to
            // 0, and with -1 the bar is also collapsed by the line above.
            pgbWaitStatus.Value = progress >= 0 && progress <= 100 ? progress : 0;
            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            txtWaitStatus.Text = statusText;
        }

    }
}
