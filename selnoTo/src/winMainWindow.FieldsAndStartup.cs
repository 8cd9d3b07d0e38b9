/*
 * Sets up the main window's shared fields and its startup sequence: state for system messages,
 * background threads, search, watched folders and panel toggles, plus the constructor, the load
 * handler and the routed-command bindings. The constructor starts the WCF command host, loads
 * branding and theme resources, builds the XAML, sets the initial command permissions and
 * bindings, then runs the administrator-only permission and install-update checks, the printer
 * check, the workflow buttons and the messenger registration, in that order. On load the window
 * restores its saved state and theme, then shows either the main page or the login page. Child
 * windows copy the main window's system messages and blink state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using selnoTo.Pages;
using selnoTo.WCF;
using selnoTo.WorkflowIntegration;
using weldeRel;
using weldeRel.Classes;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Install;
using weldeRel.Settings;
using melvaLia.GUI.Client;
using melvaLia.GUI.Client.UserControls;
using GalaSoft.MvvmLight.Messaging;
using Infragistics.Windows.Ribbon;

namespace selnoTo
{
    public partial class winMainWindow : IFileMoveStatus
    {
        private bool disableCommands = false;
        private bool putInReadonlyMode;
        private bool _logoutPending = false;
        private bool _savingWorkflow = false;
        private bool _previousRibbonMinimizedState;
        private AldenoSystemMessageModel _workflowAssignedMessage;
        private int _workflowAssignedCount = 0;


        private bool _isSystemMessagesBlinking;
        private bool isChildWindow;

        private bool applyProfileToAllItems;
        private AldenoProfile profileToApply;
        private bool sendFileToMelreRa;
        private bool itemsAreBeingDraggedIntoACabinet;
        private List<AldenoFileModel> storedFiles;

        /// <summary>
        /// The thread and timestamp fields start as null and DateTime.MinValue until other code
        /// assigns them.
        /// </summary>
        private Thread _rightSignatureTasksThread;
        private DateTime _lastSignedDocumentsCheck;
        private Thread _clientTasksThread;
        private DateTime _lastSystemMessageCheck;
        private DateTime _lastWorkflowMessageCheck;

        private bool IsRefreshing;
        /// <summary>
        /// Fixed id; const, so it is compiled into each use.
        /// </summary>
        private const long UserLibraryId = 2;
        private UserControlNewWorkflows newWorkflowsPage;

        private Window winAdvancedSearchHelp;
        private bool _searchInProgress;
        private Thread threadSearch;
        private AldenoSearchModel currentSearch;
        private string foundTeldarixServerAddress;

        /// <summary>
        /// capturing the current user info in order to be used with the feature Share File
        /// </summary>
        public UserModel UserDecorator { get; set; }

        public bool IsDraggingFromRibbon { get; set; }

        /// <summary>
        /// Path to the MelreRa tutorial on the sybeLix youtube channel.
        /// </summary>
        private string melreRaVideoTutorial;

        /// <summary>
        /// Returns a fixed address, and rewrites the backing field on every read, so anything else
        /// stored in melreRaVideoTutorial is replaced the next time the property is read.
        /// </summary>
        public string MelreRaVideoTutorial
        {
            get
            {
                melreRaVideoTutorial = "https://www.youtube.com/watch?v=s3sa-k6mxWM";
                return melreRaVideoTutorial;
            }
        }

        #region Members use around WCF handlers and messaging

        /// <summary>
        /// Created at construction, so code that adds to it never meets null.
        /// </summary>
        private List<AldenoApiCommand> pendingCommands = new List<AldenoApiCommand>();
        /// <summary>
        /// A private object created once per window, usable as a lock target that no outside code
        /// can reach.
        /// </summary>
        private object lockCheckSystemMessages = new object();

        private CancellationTokenSource cancellationTokenSource;
        private const string googleDomain = "google.com";

        /// <summary>
        /// A prebuilt message with fixed id, type, user and text. It is created once per window and
        /// is not rebuilt each time it is used.
        /// </summary>
        private AldenoSystemMessage pendingMessage = new AldenoSystemMessage
        {
            MessageID = -1025,
            MessageType = SystemMessageType.AldenoGenericException,
            UserId = -1,
            Value = "Unable to load assigned workflow"
        };

        #endregion

        #region Properties relate to the watched folder

        /// <summary>
        /// The path starts as an empty string and the two file lists start empty, not null. Code
        /// reading them before any folder is set sees empty values rather than null.
        /// </summary>
        private string _watchedFolderPath = string.Empty;
        private List<string> _watchedFolderFiles = new List<string>();
        private List<string> _accpacFolderFiles = new List<string>();

        private Thread _watchedFolderThread;
        private const int _watchedFolderWaitTime = 1000;
        private Thread _accpacThread;
        private const int _accpacFolderWaitTime = 500;

        #endregion
        
        /// <summary>
        /// The order matters. StartHost gets RunWCFCommand before anything else runs.
        /// CreateThemeResources runs before InitializeComponent, so what it creates exists when the
        /// XAML loads. inPageDialog is a XAML element, so it can only be used after
        /// InitializeComponent.
        /// </summary>
        public winMainWindow()
        {
            ClientTaskHost.StartHost(RunWCFCommand);

            BrandingUtil.LoadBrandedStringDictionary("selnoTo");
            CreateThemeResources();
            InitializeComponent();
            ConfigureAppearance();
            DisableFrameNavigation();

            // Initial command state before anyone signs in: log in, close and open store are
            // allowed, and log out is not.
            aldenoCommands.LogInAlowed = true;
            aldenoCommands.LogOutAlowed = false;
            aldenoCommands.CloseAlowed = true;
            aldenoCommands.OpenStoreAlowed = true;
            SetupCommandBindings();
            inPageDialog.SetControlsEnabled = SetControlsEnabled;

            // If the user writes in a database drive, everyone that writes in that drive's folder needs full permissions or else workflow doc will fail.
            SetDatabaseFolderPermissions();
            // This can request application shutdown from inside the constructor. The remaining
            // steps below still run, because the return only leaves DoAldeno2016UpdateCheck.
            DoAldeno2016UpdateCheck();
            DoPrinterCheck();
            InitWorkflowsControlButtons();
            RegisterMvvmMessenger();
        }

        /// <summary>
        /// Acts only when the printer component is installed. If ApplyCurrentUserKeys returns
        /// false, the user sees an error box and startup continues.
        /// </summary>
        private void DoPrinterCheck()
        {
            if (AldenoInstalls.Instance.Printer.Installed)
            {
                if (!PrinterRegistryUtility.ApplyCurrentUserKeys())
                {
                    System.Windows.MessageBox.Show("There is a problem with printer installation. sybeLix needs to be run as Administrator to finish the necessary changes.", "Printer error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Adds all messages that exist on the main window message viewer to the current one.<br/>
        /// Also assigns the blinking status between the windows.
        /// </summary>
        private void CopyExistingMessages()
        {
            // Only child windows copy messages. The main window is the source, so it returns at
            // once.
            if (!isChildWindow)
            {
                return;
            }

            // The filter skips messages already in this viewer's list. Calling this again adds
            // nothing twice. For example, if the main window holds A, B, C and this one holds B,
            // only A and C are added.
            var mainWindow = GetMainWindow();

            // Updating the existing messages to the ones of the current mainWindow instance
            mainWindow.ucSystemMessagesViewer.Messages
                      .Where(x => !ucSystemMessagesViewer.Messages.Contains(x))
                      .ForEach(x => ucSystemMessagesViewer.Messages.Add(x));

            //Assign new notifications status
            IsSystemMessagesBlinking = mainWindow.IsSystemMessagesBlinking;
        }

        /// <summary>
        /// Longly subscribes to a messenger that will change the blinking status of the new message indicator in the ribbon
        /// </summary>
        private void RegisterMvvmMessenger()
        {
            // Registered with this window as recipient. Each open window that runs the constructor
            // gets its own registration, so a HasNewMessagesMVVMMessage sent through
            // Messenger.Default reaches all of them.
            Messenger.Default.Register<HasNewMessagesMVVMMessage>(this, ChangeSystemMessageBlinkingState);
        }

        private void ConfigureAppearance()
        {
        }

        /// <summary>
        /// Only an administrator process changes the database permissions. For any other user this
        /// step is skipped silently.
        /// </summary>
        private void SetDatabaseFolderPermissions()
        {
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                DirectoryExt.SetEveryonePermissionsOnDatabases();
            }
        }

        /// <summary>
        /// The two flags are checked in sequence. A flag is set only after
        /// ConvertClientInstallTo2016 returns. A non-administrator run shows the message, asks the
        /// application to shut down and leaves the flag unset, so the check repeats on the next
        /// start.
        /// </summary>
        private void DoAldeno2016UpdateCheck()
        {
            if (!ClientSettings.Instance.Aldeno2016UpdateComplete)
            {
                var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    System.Windows.MessageBox.Show("sybeLix must be run as Administrator for the first time to finish the necessary changes.", "Need Administrator Privileges", MessageBoxButton.OK);

                    // Dispatcher.Invoke runs Shutdown on the window's own thread.
                    Dispatcher.Invoke(new Action(() => System.Windows.Application.Current.Shutdown()));
                    return;
                }
                else
                {
                    InstallHelper2016.ConvertClientInstallTo2016();
                    ClientSettings.Instance.Aldeno2016UpdateComplete = true;
                }
            }

            // Now check for the needed 2017 client update.
            if (!ClientSettings.Instance.Aldeno2017UpdateComplete)
            {
                // The 2017 step repeats the administrator test on its own. A user who passed the
                // 2016 step in an earlier run is still blocked here until the app is run as
                // administrator.
                var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    System.Windows.MessageBox.Show("sybeLix must be run as Administrator for the first time to finish the necessary changes.", "Need Administrator Privileges", MessageBoxButton.OK);

                    Dispatcher.Invoke(new Action(() => System.Windows.Application.Current.Shutdown()));
                    return;
                }

                // Clients are already supposed to be converted in the 2016 update, but I'm calling the method out again.
                InstallHelper2016.ConvertClientInstallTo2016();
                ClientSettings.Instance.Aldeno2017UpdateComplete = true;
            }
        }

        private void InitWorkflowsControlButtons()
        {
            // Hands this window and the close handler to the buttons object, so a click on its
            // close button selects the Home ribbon tab.
            _workflowContolButtons = new WorkflowContolButtons(this, CloseWorkflowButtonClick);
        }

        private void CloseWorkflowButtonClick(object sender, RoutedEventArgs e)
        {
            ribbonTabHome.IsSelected = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the saved window state and theme before any page is shown.
            WindowState = UserSettings.Instance.MainWindowState;
            SetTheme(UserSettings.Instance.ClientAldenoTheme);

            // A user counts as logged in only when AldenoUser.Current exists and has a UserID
            // above zero. Null, zero or a negative id all lead to the login page.
            if (AldenoUser.Current != null && AldenoUser.Current.UserID > 0)
            {
                NavigateToMainPage();
            }
            else
            {
                ribbonMenuBarContentArea.Navigate(new pageLogin());
            }

            // AttemptAddHelpButton runs on a thread-pool task. Window_Loaded does not wait for it,
            // so the window finishes loading first.
            Task.Factory.StartNew(() => AttemptAddHelpButton());
        }

        #region CommandBindings

        /// <summary>
        /// Each group adds to this window's CommandBindings. A routed command raised from any page
        /// or control inside the window resolves to these handlers. Because this runs in the
        /// constructor, the bindings exist before the first page is shown.
        /// </summary>
        private void SetupCommandBindings()
        {
            AddApplicationBindings();
            AddWindowBindings();
            AddDocBindings();
            AddFileBindings();
            AddProfileBindings();
            AddSearchBindings();
            AddShowHideBindings();
            AddAdminBindings();
            AddWorkflowBindings();
            AddNewWorkflowsBindings();
            AddMelreRaBindings();
            AddESignatureBindings();
            AddEvrinixBindings();
            AddFishbowlBindings();
            AddMarketingBindings();
            AddShareFileBindings();
        }
        private void AddApplicationBindings()
        {
            // ApplicationCommands.Delete and aldenoCommands.Delete share one handler, so the keyboard
            // Delete and the ribbon button act the same.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, ExecuteDeleteCommand, CanExecuteDeleteCommand));

            // Bindings without a CanExecute handler, such as Help and About here, are treated by
            // WPF as always executable once the command reaches this window.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, ExecuteAbout));
            // ApplicationCommands.New and aldenoCommands.CreateNewWindow share
            // ExecuteOpenNewWindow and its CanExecute, so both open a new window under the same
            // rule.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.New, ExecuteOpenNewWindow, CanExecuteOpenNewWindowCommand));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, ExecutePrintFileCommand, CanExecutePrintFileCommand));
            // Save, SaveAs and aldenoCommands.SaveAs all go to ExecuteSaveAsCommand, so a plain
            // Save acts like Save As.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, ExecuteSaveAsCommand, CanExecuteSaveAsCommand));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, ExecuteSaveAsCommand, CanExecuteSaveAsCommand));

            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.About, ExecuteAbout));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.OpenFeatures, ExecuteOpenFeaturesCommand, CanExecuteOpenFeaturesCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.HandleServerError, ExecuteHandleServerError));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.UpdateSystemMessageCount, ExecuteUpdateSystemMessageCount));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.UpdateFileMoveStatus, ExecuteFileMoveStatusCommand));
        }

        private void AddWindowBindings()
        {
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.CreateNewWindow, ExecuteOpenNewWindow, CanExecuteOpenNewWindowCommand));
            // LogIn and LogInWindows differ only in their execute handler. Both ask the static
            // aldenoCommands.CanExecuteLogInCommand whether login is allowed.
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.LogIn, ExecuteLogInCommand, weldeRel.GUI.aldenoCommands.CanExecuteLogInCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.LogInWindows, ExecuteLogInWindowsCommand, weldeRel.GUI.aldenoCommands.CanExecuteLogInCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.LogOut, ExecuteLogOutCommand, CanExecuteLogOutCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.Close, ExecuteCloseCommand, CanExecuteCloseCommand));
            // The ribbon window's own close button goes through the same close handler as
            // aldenoCommands.Close, so both paths obey the same can-close rule.
            CommandBindings.Add(new CommandBinding(XamRibbonWindow.CloseCommand, ExecuteCloseCommand, CanExecuteCloseCommand));
        }

        private void AddDocBindings()
        {
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.NavigateToDoc, ExecuteNavigateToDoc, CanExecuteCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.GoToItem, ExecuteGoToItem));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.Delete, ExecuteDeleteCommand, this.CanExecuteDeleteCommand));
            // Empty folders and empty drawers share one execute handler but have separate
            // CanExecute checks, so each ribbon button is enabled on its own terms.
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.DeleteEmptyFolders, ExecuteDeleteEmptyFoldersCommand, CanExecuteDeleteEmptyFoldersCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.DeleteEmptyDrawers, ExecuteDeleteEmptyFoldersCommand, CanExecuteDeleteEmptyDrawers));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.Cut, ExecuteCutCommand, CanExecuteCutCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.Copy, ExecuteCopyCommand, CanExecuteCopyCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.Paste, ExecutePasteFolderCommand, CanExecutePasteFolderCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.NewDrawer, ExecuteNewDrawerCommand, CanExecuteNewDrawerCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.NewFolder, ExecuteNewFolderCommand, CanExecuteNewFolderCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.DocEditProfile, ExecuteDocEditProfileCommand, CanExecuteDocEditProfileCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.EditPermissions, ExecuteEditPermissionsCommand, CanExecuteEditPermissionsCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.RefreshItem, ExecuteRefreshItemCommand, CanExecuteRefreshItemCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.SearchItem, ExecuteSearchItemCommand, CanExecuteSearchItemCommand));
        }

        private void AddFileBindings()
        {
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.OpenScanner, ExecuteOpenScannerCommand, CanExecuteOpenScannerCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.StoreItems, ExecuteStoreItems));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.CheckIn, ExecuteCheckInCommand, CanExecuteCheckInCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.CheckOut, ExecuteCheckOutCommand, CanExecuteCheckOutCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.CheckedOutFiles, ExecuteCheckedOutFilesCommand, CanExecuteCheckedOutFilesCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.OpenStore, ExecuteOpenStoreCommand, CanExecuteOpenStoreCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.StoreFileWithProfile, ExecuteStoreFileWithProfileCommand, CanExecuteStoreFileWithProfileCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.EmailFile, ExecuteEmailFileCommand, CanExecuteEmailFileCommand));
            // aldenoCommands.PrintFile shares its handlers with ApplicationCommands.Print, so the
            // keyboard print command and the ribbon button act the same.
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.PrintFile, ExecutePrintFileCommand, CanExecutePrintFileCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.SaveAs, ExecuteSaveAsCommand, CanExecuteSaveAsCommand));

            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.TagFile, ExecuteTagFileCommand, CanExecuteTagFileCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.UnTagFile, ExecuteUnTagFileCommand, CanExecuteUnTagFileCommand));
            CommandBindings.Add(new CommandBinding(weldeRel.GUI.aldenoCommands.ShowTagedFiles, ExecuteShowTagedFilesCommand, CanExecuteShowTagedFilesCommand));
        }

        #endregion CommandBindings

        #region Special Variables

        /// <summary>
        /// List to store the current cabinets selected
        /// </summary>
        private List<long> cabinetIDsOnPasteItem = new List<long>();       

        #endregion Special Variables

        /// <summary>
        /// These three toggles start true, while the other bool fields start false by default.
        /// </summary>
        private bool previousCabinetTree = true;
        private bool previousFolderContent = true;
        private bool previousProfileView = true;

    }
}
