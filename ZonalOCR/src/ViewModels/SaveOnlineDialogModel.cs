/*
 * Stores a local file to a drawer or folder the user picks, under a document profile, from a WPF
 * dialog. The constructor binds each command to a private handler and creates two child models,
 * one for the target location and one for profile editing. InitModelViewContext and OpenProfiles
 * fill those child models on a background task while a wait dialog covers the owner, then apply
 * the results on the UI thread. Store validates, renames the file to FileName and passes the path,
 * profile, target and options to the data service in the background. The alreadyInitialized flag
 * is shared: OpenProfiles sets it so profiles load once, and Cancel and Store clear it.
 */
using BusinessLogic.Drawer;
using BusinessLogic.File;
using BusinessLogic.Folder;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Input;
using ZonalOCR.DataAccess;
using ZonalOCR.Messaging;
using ZonalOCR.Models;
using ZonalOCR.Properties;
using ZonalOCR.Views;

namespace ZonalOCR.ViewModels
{
    public class SaveOnlineDialogModel : ViewModelBase
    {
        public ICommand Store { get; set; }
        public ICommand Cancel { get; set; }
        public ICommand TitleMouseLeftButtonDown { get; set; }
        public ICommand InitModelView { get; set; }
        public ICommand InitModelViewContext { get; set; }

        /// <summary>
        /// Shared with both child models and used by SaveForm for the actual store.
        /// </summary>
        IDataService dataService;
        /// <summary>
        /// Stays null until InitModelView runs; while null, Store checks only the location model.
        /// </summary>
        IValidatableView validatableView;
        /// <summary>
        /// Set by OpenProfilesCommand before loading starts, so repeated calls do nothing until
        /// Cancel or Store resets it. It also stops InitModelViewCommand from replacing the
        /// captured view.
        /// </summary>
        private bool alreadyInitialized = false;

        public SaveOnlineDialogModel(IDataService dataService)
        {
            this.dataService = dataService;
            this.Store = new RelayCommand<Window>(StoreCommand);
            this.Cancel = new RelayCommand<Window>(CancelCommand);
            this.TitleMouseLeftButtonDown = new RelayCommand<Window>(TitleMouseLeftButtonDownCommand);
            this.InitModelView = new RelayCommand<IValidatableView>(InitModelViewCommand);
            this.InitModelViewContext = new RelayCommand<Window>(InitModelViewContextCommand);
            this.SelectLocationModel = new SelectLocationModel(dataService);
            this.EditDocProfileModel = new EditDocProfileModel(dataService);
            // Registered without a token, so every DialogActivity arrives here, including the ones
            // this model sends. IsDialogMode therefore follows the latest open or closed report
            // from any dialog.
            Messenger.Default.Register<DialogActivity>(this, (message) =>
            {
                this.IsDialogMode = message.IsOpened;
            });
            this.OpenProfiles = new RelayCommand<Window>(OpenProfilesCommand);
        }

        /// <summary>
        /// Raises no change notification. SaveForm overwrites it with the editor's profile when the
        /// editor has one.
        /// </summary>
        AldenoProfile _Profile;
        public AldenoProfile Profile
        {
            get { return _Profile; }
            set { this._Profile = value; }
        }

        /// <summary>
        /// FilePath is the file's current location. FileName is the name it gets in the same
        /// directory before storing.
        /// </summary>
        public string FilePath { get; set; }
        public string SelectedPath { get; set; }

        public SelectLocationModel SelectLocationModel { get; set; }
        public EditDocProfileModel EditDocProfileModel { get; set; }
        public FileView FileView { get; set; }

        private string fileName;
        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
                RaisePropertyChanged(() => this.FileName);
            }
        }

        private bool isDialogMode;

        public bool IsDialogMode
        {
            get { return this.isDialogMode; }
            set
            {
                if (this.isDialogMode != value)
                {
                    this.isDialogMode = value;
                    RaisePropertyChanged(() => this.IsDialogMode);
                }
            }
        }

        private bool storeAsNewVersion;
        public bool IsStartedStepByStep { get; set; }

        public bool StoreAsNewVersion
        {
            get { return this.storeAsNewVersion; }
            set
            {
                if (this.storeAsNewVersion != value)
                {
                    this.storeAsNewVersion = value;
                    RaisePropertyChanged(() => this.StoreAsNewVersion);
                }
            }
        }

        private bool updateProfile;
        public bool UpdateProfile
        {
            get { return this.updateProfile; }
            set
            {
                if (this.updateProfile != value)
                {
                    this.updateProfile = value;
                    RaisePropertyChanged(() => this.UpdateProfile);
                }
            }
        }

        private void CancelCommand(Window window)
        {
            // Clearing the flag lets the next OpenProfiles reload the profile list.
            this.alreadyInitialized = false;
            window.Close();
            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
        }

        private void StoreCommand(Window window)
        {
            // If validation fails, nothing happens and the window stays open.
            if (((validatableView == null || validatableView.IsValid()) && this.SelectLocationModel.IsValid()))
            {
                // SaveForm only starts the background store and returns at once. The window
                // therefore closes with DialogResult true before the outcome is known, and the
                // result is reported later: through FileSaved, or a note when the store failed.
                this.SaveForm();
                this.alreadyInitialized = false;
                window.DialogResult = true;
                window.Close();
            }
        }

        private void TitleMouseLeftButtonDownCommand(Window window)
        {
            // WPF's DragMove moves the window with the mouse and needs the left button to be down.
            window.DragMove();
        }

        private void InitModelViewCommand(IValidatableView view)
        {
            // After OpenProfiles sets the flag, a later call keeps the earlier view. The open
            // message is sent either way.
            if (!this.alreadyInitialized)
            {
                this.validatableView = view;
            }
            Messenger.Default.Send(new DialogActivity(GetType().Name, true));
        }

        public ICommand OpenProfiles { get; set; }

        private void OpenProfilesCommand(Window parent)
        {
            if (!this.alreadyInitialized)
            {
                // Set before the background work, so a second call during loading is ignored.
                this.alreadyInitialized = true;
                var wait = new WaitDialog(Resources.LoadCabinetsWaitMessage, Constants.VeilControlType.Dialog);
                wait.Owner = parent;
                this.IsDialogMode = true;
                // The list is cleared on the UI thread before InitViewModel refills it off that
                // thread.
                EditDocProfileModel.Profiles.Clear();
                System.Threading.Tasks.Task.Run(() =>
                {
                    EditDocProfileModel.InitViewModel();
                }).ContinueWith((task) =>
                {
                    task.Dispose();
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // The stored Profile is applied only after the list has been refilled.
                        EditDocProfileModel.Profile = this.Profile;
                        wait.Close();
                        this.IsDialogMode = false;
                        RaisePropertyChanged(() => EditDocProfileModel);
                    });
                });
                wait.Show();
            }
        }

        private void InitModelViewContextCommand(Window parent)
        {
            var wait = new WaitDialog(Resources.LoadCabinetsWaitMessage, Constants.VeilControlType.Dialog);
            wait.Owner = parent;
            this.IsDialogMode = true;
            System.Threading.Tasks.Task.Run(() =>
            {
                // Loads the location tree starting from SelectedPath on a worker thread.
                this.SelectLocationModel.InitViewModel(SelectedPath, false, false);
            }).ContinueWith((task) =>
            {
                // The base exception is read before the task is disposed, then shown on the UI
                // thread after the veil is removed.
                Exception error = task.IsFaulted ? task.Exception.GetBaseException() : null;
                task.Dispose();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    wait.Close();
                    this.IsDialogMode = false;
                    this.RaisePropertyChanged(() => this.SelectLocationModel);
                    if (error != null)
                    {
                        Helpers.ExceptionHandlingHelper.LogAndShow(error, true);
                    }
                });
            });
            wait.Show();
        }

        /// <summary>
        /// Looks up the selected tree node's document by its DocID, through the drawer or folder
        /// accessor depending on the node type.
        /// </summary>
        private AldenoDoc GetAldenoDoc()
        {
            // Stays null when the selection is neither a drawer nor a directory, and that null is
            // passed on to the store.
            AldenoDoc drawer = null;
            if (this.SelectLocationModel.SelectedItem is HierarchicalDrawer)
            {
                drawer = DrawerAccessorManager.GetInstance().GetDrawerById((this.SelectLocationModel.SelectedItem as HierarchicalDrawer).Drawer.DocID);
            }
            else if (this.SelectLocationModel.SelectedItem is HierarchicalDirectory)
            {
                drawer = FolderAccessorManager.GetInstance().GetById((this.SelectLocationModel.SelectedItem as HierarchicalDirectory).Directory.DocID);
            }

            return drawer;
        }

        private string GetNewFilePath()
        {
            // The new path keeps the old directory. For example, FilePath C:\scan\a.pdf with
            // FileName b.pdf gives C:\scan\b.pdf: any existing b.pdf is deleted and a.pdf is moved
            // there. FilePath itself is not updated.
            var file = new System.IO.FileInfo(this.FilePath);
            var newFilePath = System.IO.Path.Combine(file.Directory.FullName, this.FileName);
            if (this.FilePath != newFilePath)
            {
                // For a case-only rename such as a.pdf to A.pdf, both paths name the same file on
                // a case-insensitive file system. Skipping the delete keeps the source, and Move
                // then changes only the case.
                if (System.IO.File.Exists(newFilePath) && !string.Equals(this.FilePath, newFilePath, StringComparison.OrdinalIgnoreCase))
                {
                    System.IO.File.Delete(newFilePath);
                }

                System.IO.File.Move(this.FilePath, newFilePath);
            }

            return newFilePath;
        }

        private void SaveForm()
        {
            // Created on the UI thread, before the worker starts.
            var wait = new WaitDialog(Resources.SaveFileWaitMessage);
            wait.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Messenger.Default.Send(new Messaging.DialogActivity(this.GetType().Name, true));
            // The rename, the target lookup and the store all run on the worker thread.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    var newFilePath = GetNewFilePath();
                    var drawer = GetAldenoDoc();
                    // A profile chosen in the editor takes precedence; otherwise the Profile set
                    // from outside is used.
                    if (this.EditDocProfileModel.Profile != null)
                    {
                        this.Profile = this.EditDocProfileModel.Profile;
                    }

                    return this.dataService.StoreFileWithoutDialog(
                        newFilePath,
                        this.Profile,
                        drawer,
                        new StoreFileOptions()
                        {
                            StoreAsNewVersion = this.StoreAsNewVersion,
                            UpdateProfile = this.UpdateProfile
                        });
                }
                catch (Exception ex)
                {
                    // Any exception from the rename, lookup or store is logged, and the save
                    // counts as failed.
                    ZonalOcrLogger.Logger.Error(ex);

                    return false;
                }
            }).ContinueWith((task) =>
            {
                // Result does not rethrow here, because the body catches every exception and
                // returns false.
                var isSaved = task.Result;
                task.Dispose();

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The closed activity ends dialog mode before the wait dialog closes.
                    Messenger.Default.Send(new Messaging.DialogActivity(this.GetType().Name, false));
                    wait.Close();

                    // Only a successful store sends FileSaved, whose receiver marks the file saved
                    // and may remove it from the list. A failed store, including one that threw
                    // and was logged, shows the not-saved note instead.
                    if (isSaved)
                    {
                        // The message carries the file's view, the outcome and both texts, with
                        // the saved text formatted with FileName.
                        Messenger.Default.Send(new FileSaved(this.FileView, isSaved, String.Format(Properties.Resources.File_SavedMessage, this.FileName), Properties.Resources.File_NotSavedMessage));
                    }
                    else
                    {
                        Helpers.NoteHelper.ShowNote(Properties.Resources.File_NotSavedMessage);
                    }
                });
            });
            wait.Show();
        }
    }
}
