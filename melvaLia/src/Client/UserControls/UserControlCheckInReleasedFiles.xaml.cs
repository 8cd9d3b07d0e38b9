namespace melvaLia.GUI.Client.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using weldeRel.Ext;
    using weldeRel.GUI;
    using weldeRel.GUI.Client;
    using weldeRel.GUI.Client.Views;
    using weldeRel.Settings;

    /// <summary>
    /// Interaction logic for UserControlCheckInReleasedFiles.xaml
    /// </summary>
    public partial class UserControlCheckInReleasedFiles : UserControl, IClosableInPageControl
    {
        #region Private Data
        private ObservableCollection<AldenoCheckedOutFileDataGridView> _files { get; set; }
        #endregion

        #region Properties
        public Window CurentWindow { get; set; }
        /// <summary>
        /// Returned value for whether to check-in the newly saved file as a new version
        /// </summary>
        public bool CheckInAsNewVersion { get; private set; }

        /// <summary>
        /// Title for the page
        /// </summary>
        public string Title
        {
            get { return StringExt.GetStringFromResource( "CheckinReleasedFilesTitle" ); }
            // Assignments are ignored, so the title always comes from the resource string.
            set { }
        }

        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public UserControlCheckInReleasedFiles()
        {
            this.InitializeComponent();
            _files = new ObservableCollection<AldenoCheckedOutFileDataGridView>();
            xamDataGridCheckedOutFiles.DataSource = _files;
            // With versioning off the box cannot be ticked, so it stays unchecked and
            // CheckInAsNewVersion comes out false.
            chkCheckInNewVersion.IsEnabled = ServerSettings.Instance.KeyEnabledVersioning;
        }

        /// <summary>
        /// Contructor that accepts a list of files
        /// </summary>
        /// <param name="files"></param>
        public UserControlCheckInReleasedFiles( List<AldenoFileModel> files )
            : this()
        {
            // Each model is wrapped in one grid row, in list order. A null list throws here, after
            // the base constructor has run.
            files.ForEach(
                f => _files.Add( new AldenoCheckedOutFileDataGridView( f ) ) );
        }

        #region User Settings
        /// <summary>
        /// Sets the overall user settings based on the user's choice of whether
        /// to check the files in.
        /// </summary>
        /// <param name="checkIn"></param>
        private void SetUserSettings( bool checkIn )
        {
            // Set the return param
            CheckInAsNewVersion = chkCheckInNewVersion.IsChecked ?? false;

            // Set the global settings
            UserSettings.Instance.ShowCheckInReleasedFilesPrompt = !(chkRememberDecision.IsChecked ?? false);
            // Remembered choices are written only when the prompt is turned off; otherwise the
            // values saved earlier stay as they were.
            if ( UserSettings.Instance.ShowCheckInReleasedFilesPrompt == false ) {
                UserSettings.Instance.CheckInReleasedFiles = checkIn ? chkCheckInNewVersion.IsChecked != null && !(bool) chkCheckInNewVersion.IsChecked : false;
                // A new version is remembered only for Yes; for example, No with the box ticked
                // stores false.
                UserSettings.Instance.CheckInFileAsNewVersion = (chkCheckInNewVersion.IsChecked ?? false) && checkIn;
            }
        }

        #endregion

        #region Button Events
        /// <summary>
        /// Button event for the check it in click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnYes_Click( object sender, RoutedEventArgs e )
        {
            // Settings and CheckInAsNewVersion must be set before closing, because the
            // CloseOutAction handler may read them as soon as it runs.
            SetUserSettings( true );
            CloseOut( true );
        }
        
        /// <summary>
        /// Button event for the don't check in click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNo_Click( object sender, RoutedEventArgs e )
        {
            // Same order as Yes, so a remembered No is stored before the handler runs.
            SetUserSettings( false );
            CloseOut( false );
        }
        #endregion

        private void CloseOut( bool result )
        {
            // With no subscriber the choice is still stored, but nothing closes the prompt.
            if ( this.CloseOutAction != null ) {
                this.CloseOutAction( result );
            }
        }

        /// <summary>
        /// Close out event handler
        /// </summary>
        public event Action<bool> CloseOutAction;
    }
}
