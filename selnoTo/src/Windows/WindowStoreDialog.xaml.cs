using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using weldeRel.Ext;
namespace selnoTo.Windows
{
    using selnoTo.Windows;
    using melvaLia.GUI.Client.Classes;

    /// <summary>
    /// Interaction logic for WindowStoreDialog.xaml
    /// </summary>
    public partial class WindowStoreDialog : Window
    {
        #region Properties
        /// <summary>
        /// Represents a list of documents to be stored
        /// </summary>
        public List<string> FilesToStore { get; set; }

        /// <summary>
        /// Represents the selected folder path
        /// </summary>
        public string SelectedFolderPath { get { return ucStoreDialog.StartUpPath; } set { ucStoreDialog.StartUpPath = value; } }

        /// <summary>
        /// Indicates if the store has been canceled
        /// </summary>
        public bool StoreCanceled { get; set; }

        /// <summary>
        /// Used when there are multiple files to store
        /// </summary>
        public string LastFileStoredPath { get { return ucStoreDialog.LastFileStoredPath; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Can be use to store an ALDENO file directly or selecting a document, batch default constructor
        /// </summary>
        /// <param name="fileToStore"></param>
        public WindowStoreDialog(string fileToStore = null)
        {
            StoreCanceled = false;

            // A null or empty path leaves FilesToStore null, so Window_Initialized opens the file
            // picker instead.
            if (!string.IsNullOrEmpty(fileToStore))
            {
                FilesToStore = new List<string> { fileToStore };
            }

            // InitializeComponent raises Initialized, and Window_Initialized reads FilesToStore,
            // so the list has to be assigned before this call.
            InitializeComponent();
            
            ucStoreDialog.StoreComplete += new EventHandler<melvaLia.GUI.Client.Classes.StoreDialogCompletedEventArgs>(ucStoreDialog_StoreComplete);
            ucStoreDialog.StatusChanged += new Action<StoreDialogStatusArgs>(ucStoreDialog_StatusChanged);
        }

        /// <summary>
        /// Can be use to store multiple files
        /// </summary>
        /// <param name="filesToStore"></param>
        public WindowStoreDialog(List<string> filesToStore)
        {
            StoreCanceled = false;

            FilesToStore = filesToStore;

            // FilesToStore must be set before this call because Window_Initialized reads it; a
            // null or empty list makes the dialog ask the user for files.
            InitializeComponent();

            ucStoreDialog.StoreComplete += new EventHandler<melvaLia.GUI.Client.Classes.StoreDialogCompletedEventArgs>(ucStoreDialog_StoreComplete);
            ucStoreDialog.StatusChanged += new Action<StoreDialogStatusArgs>(ucStoreDialog_StatusChanged);
        }
        #endregion

        #region Methods
        /// <summary>
        /// The cast requires CurrentFileDecorator to be a DocModelBase; any other type throws
        /// InvalidCastException.
        /// </summary>
        public void SetQuickBooksId(List<string> ids)
        {
            ((weldeRel.GUI.DocModelBase)ucStoreDialog.CurrentFileDecorator).Doc.QuickBooksIds = ids;
        }

        public void LoadProfile(weldeRel.Data.Profiling.AldenoProfile profile)
        {
            ucStoreDialog.LoadProfile(profile);
        }

        /// <summary>
        /// Updates the progressbar
        /// </summary>
        /// <param name="args"></param>
        void UpdateStatus(StoreDialogStatusArgs args)
        {
            updateProgressbar(args.ProgressValue);
        }

        void updateProgressbar(double value)
        {
            if (value < 0)
            {
                value = 0;
            }
            if (value > 100)
                value = 100;
        }

        /// <summary>
        /// Opens file dialog to select a document to store
        /// </summary>
        void GetFiles()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.DereferenceLinks = true;
            dialog.Multiselect = true;
            dialog.RestoreDirectory = true;
            dialog.Title = "WindowStoreDialogGetFilesTitle".GetStringFromResource();
            dialog.Filter = "WindowStoreDialogGetFilesFilter".GetStringFromResource();

            // ShowDialog returns a nullable bool; GetValueOrDefault treats null the same as
            // Cancel.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                ucStoreDialog.Files = new List<string>(dialog.FileNames);
            }
            else
            {
                // Window_Initialized runs before the window is shown, so this flag is how
                // Window_Loaded learns that it should close the window.
                StoreCanceled = true;
            }
        }

        /// <summary>
        /// Writes to the shared settings object; nothing here persists it.
        /// </summary>
        void SaveSizePosition()
        {
            weldeRel.Settings.UserSettings.Instance.StoreWindowHeight = this.Height;
            weldeRel.Settings.UserSettings.Instance.StoreWindowWidth = this.Width;

            weldeRel.Settings.UserSettings.Instance.StoreWindowTop = this.Top;
            weldeRel.Settings.UserSettings.Instance.StoreWindowLeft = this.Left;
            weldeRel.Settings.UserSettings.Instance.StoreWindowState = this.WindowState;
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Save last storing's views dimentions for next time
        /// </summary>
        /// <param name="sendeer"></param>
        /// <param name="e"></param>
        void ucStoreDialog_StoreComplete(object sendeer, EventArgs e)
        {
            // Size and position are saved only when a store completes, so cancelling keeps the
            // previous values.
            SaveSizePosition();

            this.Close();
        }
        

        /// <summary>
        /// Handles the status change from control to the window
        /// </summary>
        /// <param name="args"></param>
        void ucStoreDialog_StatusChanged(StoreDialogStatusArgs args)
        {
            // BeginInvoke only queues UpdateStatus on the window's dispatcher, so the control
            // raising StatusChanged never waits for the window.
            this.Dispatcher.BeginInvoke(new Action<StoreDialogStatusArgs>(UpdateStatus), args);
        }
        #endregion

        private void Window_Initialized(object sender, EventArgs e)
        {
            if (FilesToStore != null && FilesToStore.Count > 0)
            {
                ucStoreDialog.Files = FilesToStore;
            }
            else
            {
                GetFiles();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (StoreCanceled)
            {
                this.Close();
            }

            // Restores the state saved by SaveSizePosition.
            WindowState = weldeRel.Settings.UserSettings.Instance.StoreWindowState;

            melvaLia.GUI.WindowUtility.ForceForeGroundWindow(this);
        }
    }
}
