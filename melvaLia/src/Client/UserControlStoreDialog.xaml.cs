using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using melvaLia.GUI.Client.Classes;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Stores Windows files into the repository: the user picks the drawer or folder
    /// (UserControlFileBrowser), names each file and fills its profile (UserControlEditDocProfile),
    /// and Store uploads it (DocStoreFile). A same-named item asks what to do
    /// (UserControlStoreActionExisting). With "apply to all" the remaining files are stored with
    /// the same profile without asking again. When every file is handled StoreComplete reports
    /// the stored files.
    /// </summary>
    public partial class UserControlStoreDialog : UserControl
    {
        /// <summary>
        /// One file of the list.
        /// </summary>
        public class FileToStore : INotifyPropertyChanged
        {
            private string _status = string.Empty;

            public event PropertyChangedEventHandler PropertyChanged;

            public string Path { get; set; }
            public string FileName { get { return System.IO.Path.GetFileName(Path); } }
            public AldenoFileModel Decorator { get; set; }
            public bool Done { get; set; }

            /// <summary>
            /// A mark shown before the name once the file is handled.
            /// </summary>
            public string Status
            {
                get { return _status; }
                set { _status = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Status")); }
            }
        }

        private readonly ObservableCollection<FileToStore> _files = new ObservableCollection<FileToStore>();
        private readonly List<AldenoFileModel> _storedFiles = new List<AldenoFileModel>();
        private FileToStore _current;
        private AldenoProfile _profileForAll;
        private bool _storing;

        /// <summary>
        /// Raised once every file is handled, with the files that were stored.
        /// </summary>
        public event EventHandler<StoreDialogCompletedEventArgs> StoreComplete;

        /// <summary>
        /// Progress and messages of the store.
        /// </summary>
        public event Action<StoreDialogStatusArgs> StatusChanged = (a) => { };

        /// <summary>
        /// Raised with the cabinet ID after an item was stored or created, so the host refreshes
        /// that cabinet in its trees.
        /// </summary>
        public event Action<long> OnSaveNewItem = (c) => { };

        public UserControlStoreDialog()
        {
            InitializeComponent();

            lstFiles.ItemsSource = _files;
            ucEditDocProfile.ShowSaveCancel = false;
            ucEditDocProfile.SaveToServer = false;
            // A same-named item is handled by the "existing item" question when storing.
            ucEditDocProfile.CheckDuplicateName = false;
            ucEditDocProfile.IsFile = true;

            ucFileBrowser.HideMelreRaFolders = true;
            ucFileBrowser.HideShareFileFolders = true;
            ucFileBrowser.ShowDialog = ShowInDialog;
            ucFileBrowser.OnSaveNewItem += c => OnSaveNewItem(c);

            chkStartWorkflow.Visibility = ServerSettings.Instance.LegacyWorkflowAvailable ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Properties

        /// <summary>
        /// The files to store; the first becomes the one edited.
        /// </summary>
        public List<string> Files
        {
            get { return _files.Select(f => f.Path).ToList(); }
            set
            {
                _files.Clear();
                foreach (string path in value ?? new List<string>())
                    _files.Add(new FileToStore { Path = path });

                ucEditDocProfile.ShowApplyToAllItems = _files.Count > 1;
                if (_files.Count > 0)
                    SetCurrent(_files[0]);
            }
        }

        /// <summary>
        /// The repository path (cabinet\drawer\folder) the browser opens at.
        /// </summary>
        public string StartUpPath { get; set; }

        /// <summary>
        /// The outlook bar path (Cabinets group key\cabinet\drawer\folder\file) of the last file
        /// stored.
        /// </summary>
        public string LastFileStoredPath { get; private set; }

        /// <summary>
        /// The file model being edited (an AldenoFileModel).
        /// </summary>
        public object CurrentFileDecorator
        {
            get { return _current != null ? _current.Decorator : null; }
        }

        /// <summary>
        /// The file the user asked to start a workflow with, once stored; null otherwise.
        /// </summary>
        public AldenoFile StartNewWorkflowWithThisFile { get; private set; }

        #endregion

        /// <summary>
        /// Gives the file being edited this profile (with its default values).
        /// </summary>
        public void LoadProfile(AldenoProfile profile)
        {
            ucEditDocProfile.LoadProfile(profile);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(StartUpPath))
            {
                // After the browser has listed its cabinets.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => ucFileBrowser.ucCabinetFolderBrowser.ExpandToNode(StartUpPath)));
            }
        }

        private void ShowInDialog(IClosableInPageControl control)
        {
            var uc = control as UserControl;
            if (uc != null)
                new WindowModalDialog(uc).ShowDialog(Window.GetWindow(this));
        }

        private void SetCurrent(FileToStore file)
        {
            _current = file;
            if (file.Decorator == null)
            {
                file.Decorator = new AldenoFileModel(new AldenoFile { DisplayName = file.FileName });
                if (_profileForAll != null)
                {
                    file.Decorator.Profile = _profileForAll;
                    file.Decorator.Attributes = _profileForAll.Attributes != null
                        ? _profileForAll.Attributes.ConvertAll(a => new weldeRel.GUI.Client.AldenoAttributeModel(a))
                        : new List<weldeRel.GUI.Client.AldenoAttributeModel>();
                }
            }
            ucEditDocProfile.ProfileInfo = file.Decorator;
            if (lstFiles.SelectedItem != file)
                lstFiles.SelectedItem = file;
        }

        private void lstFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var file = lstFiles.SelectedItem as FileToStore;
            if (file != null && file != _current && !_storing)
                SetCurrent(file);
        }

        #region Store

        private void btnStore_Click(object sender, RoutedEventArgs e)
        {
            if (_current == null || _storing)
                return;

            IAldenoTreeViewContentLoadable target = ucFileBrowser.selectedItem;
            if (target == null || ucFileBrowser.IsParentCabinet || target.DocID < 1)
            {
                SetStatus("Please choose the drawer or folder to store in.", Brushes.Red);
                return;
            }
            AldenoDoc parent = target.Doc != null ? target.Doc.Doc : null;
            if (parent != null && parent.Permissions != null && !parent.Permissions.UserCanEdit)
            {
                SetStatus(StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"), Brushes.Red);
                return;
            }
            if (!ucEditDocProfile.IsInfoValid())
                return;

            bool applyToAll = ucEditDocProfile.ApplyToAllItems;
            if (applyToAll)
                _profileForAll = _current.Decorator.Profile;

            // This file, and with "apply to all" every file not yet handled.
            List<FileToStore> toStore = applyToAll
                ? _files.Where(f => !f.Done).ToList()
                : new List<FileToStore> { _current };
            foreach (FileToStore f in toStore)
            {
                if (f.Decorator == null)
                    SetCurrent(f);
            }

            long parentID = target.DocID;
            long cabinetID = target.CabID;
            string parentPath = target.FullPath;
            bool startWorkflow = chkStartWorkflow.IsChecked.GetValueOrDefault();

            SetStoring(true);
            Task.Factory.StartNew(() =>
            {
                int index = 0;
                foreach (FileToStore file in toStore)
                {
                    index++;
                    SetStatus(string.Format("Storing {0} ({1} of {2})...", file.FileName, index, toStore.Count), Brushes.Black, 0);
                    AldenoFile stored = StoreFile(file, parentID, cabinetID);
                    file.Done = true;
                    Dispatcher.Invoke((Action)(() => { file.Status = stored != null ? "\u2713" : "-"; }));
                    if (stored != null)
                    {
                        lock (_storedFiles)
                            _storedFiles.Add(new AldenoFileModel(stored));
                        LastFileStoredPath = Path.Combine(ClientLastActiveWorkArea.ndCabinetArea.ToString(), parentPath ?? string.Empty, stored.DisplayName);
                        if (startWorkflow)
                            StartNewWorkflowWithThisFile = stored;
                        Dispatcher.BeginInvoke((Action)(() => OnSaveNewItem(cabinetID)));
                    }
                }

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetStoring(false);
                    FileToStore next = _files.FirstOrDefault(f => !f.Done);
                    if (next != null)
                    {
                        SetCurrent(next);
                        SetStatus(string.Format("{0} of {1} file(s) handled.", _files.Count(f => f.Done), _files.Count), Brushes.Black);
                    }
                    else
                    {
                        SetStatus("All files are stored.", Brushes.Green, 100);
                        if (StoreComplete != null)
                            StoreComplete(this, new StoreDialogCompletedEventArgs(new List<AldenoFileModel>(_storedFiles)));
                    }
                }));
            });
        }

        /// <summary>
        /// Uploads one file into the parent; returns the stored file, or null when it was skipped
        /// or failed.
        /// </summary>
        private AldenoFile StoreFile(FileToStore file, long parentID, long cabinetID)
        {
            if (!File.Exists(file.Path))
            {
                SetStatus(string.Format("{0} no longer exists.", file.Path), Brushes.Red);
                return null;
            }
            if (StringExt.IsFileLocked(file.Path))
            {
                SetStatus(StringExt.GetStringFromResource("ErrorFilesAreLocked"), Brushes.Red);
                return null;
            }

            AldenoFileModel decorator = file.Decorator;
            AldenoFile newFile = (AldenoFile)decorator.Doc;
            newFile.CabinetID = cabinetID;
            newFile.ParentID = parentID;
            if (decorator.Profile != null)
            {
                newFile.Profile = decorator.Profile;
                newFile.ProfileID = decorator.Profile.ProfileID;
            }

            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                if (client == null)
                    return null;
                try
                {
                    ActionToExisting action = ActionToExisting.None;
                    AldenoDoc existing = client.DocGetDocByNameAndParentId(newFile.DisplayName, parentID);
                    if (existing != null)
                    {
                        bool canceled = true;
                        Dispatcher.Invoke((Action)(() =>
                        {
                            var question = new UserControlStoreActionExisting();
                            question.Setup(file.Path, existing);
                            canceled = !new WindowModalDialog(question).ShowDialog(Window.GetWindow(this)).GetValueOrDefault();
                            action = question.Action;
                        }));
                        // "Do nothing" and closing the question both skip the file.
                        if (canceled || action == ActionToExisting.None)
                            return null;
                        newFile.ExistingDocID = existing.DocID;
                    }

                    AldenoFileMessage message;
                    using (var stream = new ProgressStream(File.OpenRead(file.Path)))
                    {
                        stream.Doc = newFile;
                        stream.BytesRead += (s, args) =>
                        {
                            if (args.StreamLength > 0)
                                SetStatus(null, null, args.StreamPosition * 100.0 / args.StreamLength);
                        };
                        newFile.SizeInBytes = stream.Length;
                        message = client.DocStoreFile(new AldenoFileStream
                        {
                            File = newFile,
                            Stream = stream,
                            Action = action,
                            UserID = AldenoUser.Current.UserID,
                        });
                    }

                    AldenoFile stored = message != null ? message.File : null;
                    // A new item takes the permissions of its parent.
                    if (stored != null && existing == null)
                    {
                        List<AldenoDocPermissions> permissions = ClientPermissionsManager.GetInstance(UserSettings.Instance.MostRecentServer.Port)
                            .GetPermissionsSetForNewItem(parentID, AldenoUser.Current.UserID);
                        client.DocSavePermissions(stored.DocID, permissions);
                    }
                    return stored;
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlStoreDialog", "Failed to talk to server in StoreFile");
                    DebugLogger.WriteException(ex);
                    SetStatus(StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), Brushes.Red);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (IOException ex)
                {
                    DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to send file: {0}", file.Path));
                    SetStatus(ex.Message, Brushes.Red);
                }
            }
            return null;
        }

        private void SetStoring(bool storing)
        {
            _storing = storing;
            btnStore.IsEnabled = !storing;
            ucFileBrowser.IsEnabled = !storing;
            ucEditDocProfile.IsEnabled = !storing;
            lstFiles.IsEnabled = !storing;
            pgbStatus.Visibility = storing ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Shows a message (null keeps the current one) and progress (below 0 keeps it), and
        /// passes both on through StatusChanged. Callable from any thread.
        /// </summary>
        private void SetStatus(string text, Brush color, double progress = -1)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (text != null)
                {
                    txtStatus.Text = text;
                    txtStatus.Foreground = color ?? Brushes.Black;
                }
                if (progress >= 0)
                    pgbStatus.Value = progress;
                StatusChanged(new StoreDialogStatusArgs(text ?? txtStatus.Text, color ?? txtStatus.Foreground, progress));
            }));
        }

        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (_storing)
                return;
            Window window = Window.GetWindow(this);
            if (window != null)
                window.Close();
        }
    }
}
