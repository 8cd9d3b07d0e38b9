/*
 * Defines the application's WPF routed UI commands as static singletons, so XAML through x:Static
 * and code-behind reach the same RoutedUICommand objects. A command does no work on its own:
 * invoking it raises routed events from the target up the element tree, and a CommandBinding found
 * on that route decides CanExecute and runs the work. For some commands the class also offers a
 * static bool flag and a pair of static CanExecute and Executed handlers that a CommandBinding can
 * attach; each CanExecute handler except the OpenStore one reports its flag, and every handler
 * sets Handled so routing stops there. Every command is created when the class is first touched,
 * before the static constructor records that thread's dispatcher. No command here is given input
 * gestures, so no keyboard shortcut reaches any of them through this class.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MessageBox = System.Windows.Forms.MessageBox;

namespace weldeRel.GUI
{
    /// <summary>
    /// Holds every routed command shared by the menus, toolbars and context menus. Each command is
    /// a single static instance, so every binding to a property reaches the same object. Some
    /// commands also have a public "Alowed" flag and static handlers meant to be wired in through
    /// CommandBinding.
    /// </summary>
    public static class aldenoCommands
    {
        // The following variables are used to sync commands calls between various threads
        static aldenoCommands()
        {
            // A throwaway DependencyObject is enough for the design-mode check. In the designer
            // the dispatcher is left null, so nothing captures the designer's thread.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                _dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Holds the dispatcher of whichever thread first touched this class, because
        /// Dispatcher.CurrentDispatcher belongs to the calling thread. If another thread touches
        /// the class first, its dispatcher is the one stored. The field stays null in design mode.
        /// </summary>
        private static Dispatcher _dispatcher;

        // All the commands are defined here for easy access
        private static RoutedUICommand _CmdRefreshServers = new RoutedUICommand("Refresh Servers", "refreshServers", typeof (aldenoCommands));
        /// <summary>
        /// Static field initializers run in source order before the static constructor body, so
        /// every command exists before the dispatcher is captured.
        /// </summary>
        public static RoutedUICommand RefreshServers { get { return _CmdRefreshServers; } }
        /// <summary>
        /// A plain auto-property with no change notification. Setting it does not re-enable the
        /// command at once: WPF asks CanExecute again only on its own requery, for example after
        /// input or CommandManager.InvalidateRequerySuggested.
        /// </summary>
        public static bool RefreshServersAlowed { get; set; }

        /// <summary>
        /// Reports the RefreshServersAlowed flag as is. Setting Handled stops the query from
        /// routing further, so no outer binding gets a say.
        /// </summary>
        public static void CanExecuteRefreshServersCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The flag defaults to false, so the command is disabled until some code sets the
            // flag.
            e.CanExecute = RefreshServersAlowed;
            // Example: a toolbar button bound to RefreshServers, inside an element holding a
            // binding with these handlers, is disabled while the flag is false; after some code
            // sets it true, the button turns enabled at the next requery.
            e.Handled = true;
        }

        /// <summary>
        /// Marks the command as handled so it does not bubble to outer bindings after the message
        /// box closes.
        /// </summary>
        public static void ExecuteRefreshServersCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // MessageBox here is the Windows Forms class through the alias at the top, not the WPF
            // one. Show(string) passes no owner window and no caption, blocks until the user
            // dismisses it, and its DialogResult is discarded.
            MessageBox.Show("this shouldn't be called");
            e.Handled = true;
        }

        /// <summary>
        /// Close is its own instance and is separate from ApplicationCommands.Close. CommandBinding
        /// matches commands by instance, so a binding for one of them never handles the other.
        /// </summary>
        private static RoutedUICommand _CmdClose = new RoutedUICommand("Close", "close", typeof (aldenoCommands));
        /// <summary>
        /// Every read returns the object created when the class was initialized, so an x:Static
        /// reference in XAML and a call to Close.Execute in code reach the same command.
        /// </summary>
        public static RoutedUICommand Close { get { return _CmdClose; } }
        /// <summary>
        /// No handler in this class reads this flag. Setting it has no effect here on whether Close
        /// can run.
        /// </summary>
        public static bool CloseAlowed { get; set; }



        /// <summary>
        /// Text keeps the spaced caption, and a MenuItem bound to this command shows that caption
        /// when it has no Header of its own. Name is the run-together, lower-camel form that most
        /// commands here follow.
        /// </summary>
        private static RoutedUICommand _CmdLogInWindows = new RoutedUICommand("Log In Windows", "logInWindows", typeof(aldenoCommands));
        /// <summary>
        /// No flag or handlers for this command exist in this class, so whether it can run depends
        /// entirely on whatever CommandBinding handles it; with no binding on the route, CanExecute
        /// comes back false.
        /// </summary>
        public static RoutedUICommand LogInWindows { get { return _CmdLogInWindows; } }


        /// <summary>
        /// This is a separate instance from LogInWindows above, despite the similar caption, so
        /// each needs its own binding.
        /// </summary>
        private static RoutedUICommand _CmdLogIn = new RoutedUICommand("Log In", "logIn", typeof (aldenoCommands));
        /// <summary>
        /// To use the members below, add a CommandBinding for LogIn with CanExecuteLogInCommand and
        /// ExecuteLogInCommand to an element on the route from the command source.
        /// </summary>
        public static RoutedUICommand LogIn { get { return _CmdLogIn; } }
        /// <summary>
        /// This flag is static, so it is shared by every window that attaches the LogIn handlers
        /// below. Setting it once enables LogIn wherever those handlers are bound.
        /// </summary>
        public static bool LogInAlowed { get; set; }

        /// <summary>
        /// Enabled only while LogInAlowed is true. Handled = true keeps any outer binding from
        /// overriding the result.
        /// </summary>
        public static void CanExecuteLogInCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: with LogInAlowed true the query returns true; after the flag is set back to
            // false, the next requery disables every item bound through this handler.
            e.CanExecute = LogInAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Shows a message box and then marks the command as handled, so routing stops here.
        /// </summary>
        public static void ExecuteLogInCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Like the other Execute handlers in this class, it reads neither sender nor
            // e.Parameter, so any parameter passed with LogIn has no effect on what happens here.
            MessageBox.Show("this should handle login");
            e.Handled = true;
        }

        /// <summary>
        /// Text is the spaced caption and Name is the lower-camel form, so code that compares Name
        /// has to use the latter.
        /// </summary>
        private static RoutedUICommand _CmdLogOut = new RoutedUICommand("Log Out", "logOut", typeof (aldenoCommands));

        public static RoutedUICommand LogOut { get { return _CmdLogOut; } }
        /// <summary>
        /// This flag is set independently of LogInAlowed. Nothing here keeps the two flags
        /// opposite, so both can be true, or both false, at the same time.
        /// </summary>
        public static bool LogOutAlowed { get; set; }

        /// <summary>
        /// Mirrors LogOutAlowed, which defaults to false, so Log Out starts out disabled.
        /// </summary>
        public static void CanExecuteLogOutCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: LogInAlowed true and LogOutAlowed false give an enabled Log In item and a
            // disabled Log Out item at the next requery.
            e.CanExecute = LogOutAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Handled after the message box is dismissed. The call blocks the UI thread until then.
        /// </summary>
        public static void ExecuteLogOutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The handler ignores both sender and the command parameter, so the same box appears
            // whichever element raised Log Out.
            MessageBox.Show("The Logoug Command was called.");
            e.Handled = true;
        }

        private static RoutedUICommand _CmdOpenFeatures = new RoutedUICommand("Open Features", "openFeatures", typeof (aldenoCommands));
        /// <summary>
        /// Nothing in this class enables Open Features; it can run only where a CommandBinding for
        /// this exact instance answers its CanExecute query.
        /// </summary>
        public static RoutedUICommand OpenFeatures { get { return _CmdOpenFeatures; } }


        /// <summary>
        /// A MenuItem bound to About with no Header of its own shows the Text, About.
        /// </summary>
        private static RoutedUICommand _CmdAbout = new RoutedUICommand("About", "about", typeof (aldenoCommands));
        public static RoutedUICommand About { get { return _CmdAbout; } }

        /// <summary>
        /// Created with no text, name or owner type, so any caption or lookup by name has to come
        /// from somewhere else.
        /// </summary>
        private static RoutedUICommand _CmdNavigateToDoc = new RoutedUICommand();
        /// <summary>
        /// Even without a name, this command is still reachable from XAML through x:Static on this
        /// property, because that resolves the static member and not the command's Name.
        /// </summary>
        public static RoutedUICommand NavigateToDoc { get { return _CmdNavigateToDoc; } }







        // Commands associated with server settings
        private static RoutedUICommand _CmdServerSettings = new RoutedUICommand("Server Settings", "serverSettings", typeof (aldenoCommands));
        /// <summary>
        /// Server Settings opens the server-side block; no command in it has a flag or handlers in
        /// this class.
        /// </summary>
        public static RoutedUICommand ServerSettings { get { return _CmdServerSettings; } }

        private static RoutedUICommand _CmdFtsSettings = new RoutedUICommand("FTS Settings", "FtsSettings", typeof (aldenoCommands));
        /// <summary>
        /// Name starts in upper case here, unlike the lower-camel names above. Code that matches
        /// commands by Name with ordinary string equality has to match that case exactly.
        /// </summary>
        public static RoutedUICommand FtsSettings { get { return _CmdFtsSettings; } }
        

        /// <summary>
        /// The Text uses mixed case, unlike the all-capital form in the FTS Settings caption, so
        /// menu captions taken from the two commands look different.
        /// </summary>
        private static RoutedUICommand _CmdFtsQueue = new RoutedUICommand("Fts Queue", "FtsQueue", typeof (aldenoCommands));
        public static RoutedUICommand FtsQueue { get { return _CmdFtsQueue; } }


        /// <summary>
        /// Text has no space in it, so a MenuItem that takes its caption from this command shows
        /// the joined word as it stands.
        /// </summary>
        private static RoutedUICommand _CmdImportDatabase = new RoutedUICommand("ImportDatabase", "ImportDatabase", typeof(aldenoCommands));
        public static RoutedUICommand ImportDatabase { get { return _CmdImportDatabase; } }

        /// <summary>
        /// Text and Name are the same string with no spaces, like the command just above.
        /// </summary>
        private static RoutedUICommand _CmdSystemUsage = new RoutedUICommand("SystemUsage", "SystemUsage", typeof(aldenoCommands));
        public static RoutedUICommand SystemUsage { get { return _CmdSystemUsage; } }

        /// <summary>
        /// Text and Name are identical and unspaced here as well, so the default menu caption is
        /// that single word.
        /// </summary>
        private static RoutedUICommand _CmdCloudViewBackup = new RoutedUICommand("CloudViewBackup", "CloudViewBackup", typeof(aldenoCommands));
        public static RoutedUICommand CloudViewBackup { get { return _CmdCloudViewBackup; } }


        /// <summary>
        /// The field spells OCR in capitals, while the public property is OcrSettings; bindings and
        /// x:Static references must use the property spelling.
        /// </summary>
        private static RoutedUICommand _CmdOCRSettings = new RoutedUICommand("OCR Settings", "OCRSettings", typeof (aldenoCommands));
        public static RoutedUICommand OcrSettings { get { return _CmdOCRSettings; } }

        private static RoutedUICommand _CmdOCRQueue = new RoutedUICommand("OCR Queue", "OCRQueue", typeof (aldenoCommands));
        /// <summary>
        /// The property is OcrQueue and the field is _CmdOCRQueue, the same casing split as the
        /// settings command above.
        /// </summary>
        public static RoutedUICommand OcrQueue { get { return _CmdOCRQueue; } }






        // Commands associated with user settings - What groups they are in, what users are in a group
        private static RoutedUICommand _CmdManageGroups = new RoutedUICommand("Manage Groups", "manageGroups", typeof (aldenoCommands));
        /// <summary>
        /// Among the group and user commands that follow, this is the only one with a flag and
        /// CanExecute and Executed handlers.
        /// </summary>
        public static RoutedUICommand ManageGroups { get { return _CmdManageGroups; } }
        /// <summary>
        /// The flag starts false, so until some code sets it, CanExecuteManageGroupsCommand
        /// disables ManageGroups wherever that handler is attached.
        /// </summary>
        public static bool ManageGroupsAlowed { get; set; }

        /// <summary>
        /// Enabled only while ManageGroupsAlowed is true. Handled = true stops the query at this
        /// binding.
        /// </summary>
        public static void CanExecuteManageGroupsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: set ManageGroupsAlowed to true and call
            // CommandManager.InvalidateRequerySuggested, and items bound through this handler turn
            // enabled without waiting for user input.
            e.CanExecute = ManageGroupsAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Does nothing but mark the command handled. Binding this swallows the command, so no
        /// outer handler runs.
        /// </summary>
        public static void ExecuteManageGroupsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // A control bound to ManageGroups stays disabled while the flag is false, so a click
            // on that control cannot reach this body.
            e.Handled = true;
        }

        private static RoutedUICommand _CmdNewGroup = new RoutedUICommand("New Group", "newGroup", typeof (aldenoCommands));
        /// <summary>
        /// New Group is a separate instance from ManageGroups and has neither a flag nor handlers
        /// in this class.
        /// </summary>
        public static RoutedUICommand NewGroup { get { return _CmdNewGroup; } }

        // Commands associated with user settings - What is added and what they have access to
        private static RoutedUICommand _CmdManageUsers = new RoutedUICommand("Manage Users", "manageUsers", typeof (aldenoCommands));
        /// <summary>
        /// Like the rest of this block, ManageUsers gets its CanExecute and Executed answers only
        /// from some CommandBinding for this instance.
        /// </summary>
        public static RoutedUICommand ManageUsers { get { return _CmdManageUsers; } }

        /// <summary>
        /// The user commands from here through TerminateUserSessions all follow the pattern of a
        /// spaced Text and a lower-camel Name.
        /// </summary>
        private static RoutedUICommand _CmdNewUser = new RoutedUICommand("New User", "newUser", typeof (aldenoCommands));
        public static RoutedUICommand NewUser { get { return _CmdNewUser; } }

        private static RoutedUICommand _CmdEditUser = new RoutedUICommand("Edit User", "editUser", typeof (aldenoCommands));
        public static RoutedUICommand EditUser { get { return _CmdEditUser; } }

        private static RoutedUICommand _CmdDeleteUser = new RoutedUICommand("Delete User", "deleteUser", typeof (aldenoCommands));
        public static RoutedUICommand DeleteUser { get { return _CmdDeleteUser; } }

        private static RoutedUICommand _CmdRefreshUsers = new RoutedUICommand("Refresh Users", "refreshUsers", typeof (aldenoCommands));
        public static RoutedUICommand RefreshUsers { get { return _CmdRefreshUsers; } }

        private static RoutedUICommand _CmdUserSettings = new RoutedUICommand("User Settings", "userSettings", typeof (aldenoCommands));
        /// <summary>
        /// User Settings and Server Settings are separate instances, so a binding for one never
        /// triggers the other.
        /// </summary>
        public static RoutedUICommand UserSettings { get { return _CmdUserSettings; } }

        private static RoutedUICommand _CmdChangePassword = new RoutedUICommand("Change Password", "changePassword", typeof (aldenoCommands));
        public static RoutedUICommand ChangePassword { get { return _CmdChangePassword; } }

        private static RoutedUICommand _CmdTerminateUserSessions = new RoutedUICommand("Terminate User Sessions", "terminateUserSessions", typeof (aldenoCommands));
        public static RoutedUICommand TerminateUserSessions { get { return _CmdTerminateUserSessions; } }

        /// <summary>
        /// This is a bare constructor with no caption, so a MenuItem bound to this command needs an
        /// explicit Header to show any text.
        /// </summary>
        private static RoutedUICommand _CmdActiveDirectoryImport = new RoutedUICommand();
        public static RoutedUICommand ActiveDirectoryImport { get { return _CmdActiveDirectoryImport; } }

        private static RoutedUICommand _CmdSendADocument = new RoutedUICommand("Send a Document", "sendADocument", typeof (aldenoCommands));
        public static RoutedUICommand SendADocument { get { return _CmdSendADocument; } }

        private static RoutedUICommand _CmdRightSignatureTemplates = new RoutedUICommand("RightSignature Templates", "rightSignatureTemplates", typeof (aldenoCommands));
        public static RoutedUICommand RightSignatureTemplates { get { return _CmdRightSignatureTemplates; } }

        private static RoutedUICommand _CmdStoreSignedDocuments = new RoutedUICommand("Store Signed Documents", "storeSignedDocuments", typeof (aldenoCommands));
        public static RoutedUICommand StoreSignedDocuments { get { return _CmdStoreSignedDocuments; } }

        private static RoutedUICommand _CmdDashboard = new RoutedUICommand("Dashboard", "dashboard", typeof (aldenoCommands));
        public static RoutedUICommand Dashboard { get { return _CmdDashboard; } }

        /// <summary>
        /// The Text LearnMore has no space, unlike the spaced captions around it, so the default
        /// menu caption runs the two words together.
        /// </summary>
        private static RoutedUICommand _CmdLearnMore = new RoutedUICommand("LearnMore", "learnMore", typeof (aldenoCommands));
        public static RoutedUICommand LearnMore { get { return _CmdLearnMore; } }

        private static RoutedUICommand _CmdOpenScanner = new RoutedUICommand("Open Scanner", "openScanner", typeof (aldenoCommands));
        public static RoutedUICommand OpenScanner { get { return _CmdOpenScanner; } }

        /// <summary>
        /// Text and Name both contain a space, unlike most names in this class.
        /// </summary>
        private static RoutedUICommand _CmdStoreFileWithProfile = new RoutedUICommand("Store File", "Store File", typeof (aldenoCommands));

        /// <summary>
        /// The property name adds WithProfile, which appears in neither the Text nor the Name of
        /// the command.
        /// </summary>
        public static RoutedUICommand StoreFileWithProfile { get { return _CmdStoreFileWithProfile; } }

        /// <summary>
        /// The Text says Store Document and the Name is storeDocument, while the property is
        /// OpenStore; matching by Name needs storeDocument.
        /// </summary>
        private static RoutedUICommand _CmdOpenStore = new RoutedUICommand("Store Document", "storeDocument", typeof (aldenoCommands));
       

        public static RoutedUICommand OpenStore { get { return _CmdOpenStore; } }
        /// <summary>
        /// No shown handler reads this flag. CanExecuteOpenStoreCommand answers without it.
        /// </summary>
        public static bool OpenStoreAlowed { get; set; }

        /// <summary>
        /// Always reports the command as runnable, whatever OpenStoreAlowed holds.
        /// </summary>
        public static void CanExecuteOpenStoreCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // This is the only CanExecute handler in the class that sets a constant instead of a
            // flag. A requery therefore never changes its result: the command stays enabled
            // wherever this handler is attached.
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the command handled, so binding it stops the command from routing further.
        /// </summary>
        public static void ExecuteOpenStoreCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

        }

        /// <summary>
        /// The Text reads Check In file and the Name is checkInFile. CheckIn and CheckOut are
        /// separate instances and share no state here.
        /// </summary>
        private static RoutedUICommand _CmdCheckIn = new RoutedUICommand("Check In file", "checkInFile", typeof (aldenoCommands));
        public static RoutedUICommand CheckIn { get { return _CmdCheckIn; } }

        private static RoutedUICommand _CmdCheckOut = new RoutedUICommand("Check Out file", "checkOutFile", typeof (aldenoCommands));
        public static RoutedUICommand CheckOut { get { return _CmdCheckOut; } }

        private static RoutedUICommand _CmdCheckedOutFiles = new RoutedUICommand("Checked out files", "checkedOutFiles", typeof (aldenoCommands));
        public static RoutedUICommand CheckedOutFiles { get { return _CmdCheckedOutFiles; } }

        private static RoutedUICommand _CmdFileSessions = new RoutedUICommand("File sessions", "fileSessions", typeof (aldenoCommands));
        public static RoutedUICommand FileSessions { get { return _CmdFileSessions; } }

        private static RoutedUICommand _CmdTagFile = new RoutedUICommand("Tag File", "tagFile", typeof (aldenoCommands));
        public static RoutedUICommand TagFile { get { return _CmdTagFile; } }
        /// <summary>
        /// No handler in this class reads TagFileAlowed.
        /// </summary>
        public static bool TagFileAlowed { get; set; }

        private static RoutedUICommand _CmdUnTagFile = new RoutedUICommand("Untag File", "unTagFile", typeof (aldenoCommands));
        public static RoutedUICommand UnTagFile { get { return _CmdUnTagFile; } }
        /// <summary>
        /// No handler in this class reads UnTagFileAlowed.
        /// </summary>
        public static bool UnTagFileAlowed { get; set; }


        private static RoutedUICommand _CmdShowTagedFiles = new RoutedUICommand("Show Taged Files", "showTagedFiles", typeof (aldenoCommands));
        public static RoutedUICommand ShowTagedFiles { get { return _CmdShowTagedFiles; } }

        private static RoutedUICommand _CmdEmailFile = new RoutedUICommand("Email File", "emailFile", typeof (aldenoCommands));
        public static RoutedUICommand EmailFile { get { return _CmdEmailFile; } }
        /// <summary>
        /// No handler in this class reads EmailFileAlowed.
        /// </summary>
        public static bool EmailFileAlowed { get; set; }

        private static RoutedUICommand _CmdPrintFile = new RoutedUICommand("Print File", "printFile", typeof (aldenoCommands));
        public static RoutedUICommand PrintFile { get { return _CmdPrintFile; } }
        /// <summary>
        /// No handler in this class reads PrintFileAlowed.
        /// </summary>
        public static bool PrintFileAlowed { get; set; }

        private static RoutedUICommand _CmdSaveAs = new RoutedUICommand("Save As", "saveAs", typeof (aldenoCommands));
        public static RoutedUICommand SaveAs { get { return _CmdSaveAs; } }
        /// <summary>
        /// No handler in this class reads SaveAsAlowed.
        /// </summary>
        public static bool SaveAsAlowed { get; set; }

        private static RoutedUICommand _CmdUpdateFileMoveStatus = new RoutedUICommand("Update File Move Status", "updateFileMoveStatus", typeof (aldenoCommands));
        public static RoutedUICommand UpdateFileMoveStatus { get { return _CmdUpdateFileMoveStatus; } }

        /// <summary>
        /// Text and Name are both EditRetention with no space, so the default menu caption shows
        /// the joined word.
        /// </summary>
        private static RoutedUICommand _CmdEditRetention = new RoutedUICommand("EditRetention", "EditRetention", typeof (aldenoCommands));
        public static RoutedUICommand EditRetention { get { return _CmdEditRetention; } }

        /// <summary>
        /// This command has the same text and name as SendTaggedFilesToMelreRa. The two can be
        /// told apart only by instance, not by Name.
        /// </summary>
        private static RoutedUICommand _CmdSendToMelreRa = new RoutedUICommand("MelreRa", "MelreRa", typeof (aldenoCommands));
        public static RoutedUICommand SendToMelreRa {get {return _CmdSendToMelreRa;}}

        /// <summary>
        /// Same text and name as SendToMelreRa, so code that matches commands by Name cannot
        /// tell them apart.
        /// </summary>
        private static RoutedUICommand _CmdSendTaggedFilesToMelreRa = new RoutedUICommand("MelreRa", "MelreRa", typeof (aldenoCommands));
        public static RoutedUICommand SendTaggedFilesToMelreRa {get {return _CmdSendTaggedFilesToMelreRa;}}

        //backup settings
        private static RoutedUICommand _CmdServerBackup = new RoutedUICommand("Backup Settings", "ServerBackup", typeof (aldenoCommands));
        /// <summary>
        /// The Text calls this Backup Settings, while both the Name and the property say
        /// ServerBackup.
        /// </summary>
        public static RoutedUICommand ServerBackup { get { return _CmdServerBackup; } }


        /// <summary>
        /// In the cabinet block that starts here, XLink, Archive, Access and the properties command
        /// get both a flag and handlers; EditCabinet and NewDrawer get a flag only.
        /// </summary>
        private static RoutedUICommand _CmdDeleteCabinet = new RoutedUICommand("Delete Cabinet", "deleteCabinet", typeof (aldenoCommands));
        public static RoutedUICommand DeleteCabinet { get { return _CmdDeleteCabinet; } }

        private static RoutedUICommand _CmdCabinetTemplates = new RoutedUICommand("Cabinet Templates", "cabinetTemplates", typeof (aldenoCommands));
        public static RoutedUICommand CabinetTemplates { get { return _CmdCabinetTemplates; } }

        private static RoutedUICommand _CmdMassApplyTemplates = new RoutedUICommand("Mass Apply Templates", "massApplyTemplates", typeof (aldenoCommands));
        /// <summary>
        /// Mass Apply and the Mass Remove command below are separate from ApplyTemplate and
        /// UnapplyTemplate further down, and each needs its own binding.
        /// </summary>
        public static RoutedUICommand MassApplyTemplates { get { return _CmdMassApplyTemplates; } }

        private static RoutedUICommand _CmdMassRemoveTemplates = new RoutedUICommand("Mass Remove Templates", "massRemoveTemplates", typeof (aldenoCommands));
        public static RoutedUICommand MassRemoveTemplates { get { return _CmdMassRemoveTemplates; } }

        private static RoutedUICommand _CmdCabinetAccessRights = new RoutedUICommand("Cabinet Access Rights", "cabinetAccessRights", typeof (aldenoCommands));
        /// <summary>
        /// Cabinet Access Rights is a different instance from CabinetAccess below, even though the
        /// captions begin alike, so binding one does not handle the other.
        /// </summary>
        public static RoutedUICommand CabinetAccessRights { get { return _CmdCabinetAccessRights; } }

        /// <summary>
        /// Created without text, name or owner type.
        /// </summary>
        private static RoutedUICommand _CmdCabinetDeleted = new RoutedUICommand();
        public static RoutedUICommand CabinetDeleted { get { return _CmdCabinetDeleted; } }


        private static RoutedUICommand _CmdCabinetXLink = new RoutedUICommand("Cabinet XLink", "cabinetXLink", typeof (aldenoCommands));
        public static RoutedUICommand CabinetXLink { get { return _CmdCabinetXLink; } }
        /// <summary>
        /// Each flag of this kind is independent: setting CabinetXLinkAlowed has no effect on
        /// CabinetArchiveAlowed or CabinetAccessAlowed.
        /// </summary>
        public static bool CabinetXLinkAlowed { get; set; }

        /// <summary>
        /// Mirrors CabinetXLinkAlowed, which is false until some code sets it.
        /// </summary>
        public static void CanExecuteCabinetXLinkCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: with the flag false, CanExecute is false, so a menu item bound to
            // CabinetXLink is greyed out and cannot reach the Executed handler below.
            e.CanExecute = CabinetXLinkAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the command handled. The command stops at this binding and does no work here.
        /// </summary>
        public static void ExecuteCabinetXLinkCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            
        }


        private static RoutedUICommand _CmdCabinetArchive = new RoutedUICommand("Cabinet Archive", "cabinetArchive", typeof (aldenoCommands));
        public static RoutedUICommand CabinetArchive { get { return _CmdCabinetArchive; } }
        /// <summary>
        /// Like every flag in this class, it is an uninitialized bool auto-property and so starts
        /// false.
        /// </summary>
        public static bool CabinetArchiveAlowed { get; set; }

        /// <summary>
        /// Mirrors CabinetArchiveAlowed. Handled = true stops further CanExecute routing.
        /// </summary>
        public static void CanExecuteCabinetArchiveCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // With the flag true, any CabinetArchive source whose route reaches this binding is
            // enabled, whichever element sent it, because sender is not read.
            e.CanExecute = CabinetArchiveAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the command handled.
        /// </summary>
        public static void ExecuteCabinetArchiveCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }


        private static RoutedUICommand _CmdCabinetAccess = new RoutedUICommand("Cabinet Access", "cabinetAccess", typeof (aldenoCommands));
        public static RoutedUICommand CabinetAccess { get { return _CmdCabinetAccess; } }
        public static bool CabinetAccessAlowed { get; set; }

        /// <summary>
        /// Mirrors CabinetAccessAlowed, which defaults to false.
        /// </summary>
        public static void CanExecuteCabinetAccessCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The result depends only on the flag; neither e.Parameter nor the source element is
            // consulted.
            e.CanExecute = CabinetAccessAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the command handled.
        /// </summary>
        public static void ExecuteCabinetAccessCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private static RoutedUICommand _CmdEditCabinet = new RoutedUICommand("Edit Cabinet", "editCabinet", typeof (aldenoCommands));
        public static RoutedUICommand EditCabinet { get { return _CmdEditCabinet; } }
        /// <summary>
        /// No handler in this class reads EditCabinetAlowed.
        /// </summary>
        public static bool EditCabinetAlowed { get; set; }

        /// <summary>
        /// New Cabinet and New Drawer are separate from NewFolder further down, which has its own
        /// flag and handlers.
        /// </summary>
        private static RoutedUICommand _CmdNewCabinet = new RoutedUICommand("New Cabinet", "newCabinet", typeof (aldenoCommands));
        public static RoutedUICommand NewCabinet { get { return _CmdNewCabinet; } }

        private static RoutedUICommand _CmdNewDrawer = new RoutedUICommand("New Drawer", "newDrawer", typeof (aldenoCommands));
        public static RoutedUICommand NewDrawer { get { return _CmdNewDrawer; } }
        /// <summary>
        /// No handler in this class reads NewDrawerAlowed.
        /// </summary>
        public static bool NewDrawerAlowed { get; set; }
        

        /// <summary>
        /// The member keeps the spelling "Cabient", while the command Name uses
        /// "cabinetProperties". Bindings must use the member spelling.
        /// </summary>
        private static RoutedUICommand _CmdCabientProperties = new RoutedUICommand("Properties", "cabinetProperties", typeof (aldenoCommands));
        public static RoutedUICommand CabientProperties { get { return _CmdCabientProperties; } }
        /// <summary>
        /// The flag keeps the same spelling as the property, so code that sets it must write
        /// CabientPropertiesAlowed.
        /// </summary>
        public static bool CabientPropertiesAlowed { get; set; }

        /// <summary>
        /// Mirrors CabientPropertiesAlowed. The handled result keeps outer bindings from deciding.
        /// </summary>
        public static void CanExecuteCabientPropertiesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: after CabientPropertiesAlowed is set true, a Properties menu item bound to
            // this command is enabled at the next requery, and clicking it shows the box below.
            e.CanExecute = CabientPropertiesAlowed;
            e.Handled = true;
        }
        /// <summary>
        /// Shows a message box and then stops routing.
        /// </summary>
        public static void ExecuteCabientPropertiesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // This is the Windows Forms MessageBox through the alias at the top. With no caption
            // or owner passed, the title bar has no text and the box is not tied to a specific
            // window.
            MessageBox.Show("The properties dialog for cabinets will pop here");
            e.Handled = true;
        }

       

        //Commands associated with managing profiles
        private static RoutedUICommand _CmdDocEditProfile = new RoutedUICommand("Doc Edit Profile", "docEditProfile", typeof (aldenoCommands));
        /// <summary>
        /// Doc Edit Profile is a separate command from Edit Profile below; their captions and names
        /// differ.
        /// </summary>
        public static RoutedUICommand DocEditProfile { get { return _CmdDocEditProfile; } }


        private static RoutedUICommand _CmdNewProfile = new RoutedUICommand("New Profile", "newProfile", typeof (aldenoCommands));
        public static RoutedUICommand NewProfile { get { return _CmdNewProfile; } }

        private static RoutedUICommand _CmdEditProfile = new RoutedUICommand("Edit Profile", "editProfile", typeof (aldenoCommands));
        public static RoutedUICommand EditProfile { get { return _CmdEditProfile; } }

        private static RoutedUICommand _CmdDeleteProfile = new RoutedUICommand("Delete Profile", "deleteProfile", typeof (aldenoCommands));
        public static RoutedUICommand DeleteProfile { get { return _CmdDeleteProfile; } }

        private static RoutedUICommand _CmdListProfiles = new RoutedUICommand("List Profiles", "listProfiles", typeof (aldenoCommands));
        /// <summary>
        /// List Profiles and List Attributes share no state, so each needs its own binding.
        /// </summary>
        public static RoutedUICommand ListProfiles { get { return _CmdListProfiles; } }

        private static RoutedUICommand _CmdListAttributes = new RoutedUICommand("List Attributes", "listAttributes", typeof (aldenoCommands));
        public static RoutedUICommand ListAttributes { get { return _CmdListAttributes; } }

        private static RoutedUICommand _CmdRefreshProfiles = new RoutedUICommand("Refresh Profiles", "refreshProfiles", typeof (aldenoCommands));
        public static RoutedUICommand RefreshProfiles { get { return _CmdRefreshProfiles; } }

        private static RoutedUICommand _CmdImportProfile = new RoutedUICommand("ImportProfile", "importProfile", typeof (aldenoCommands));
        /// <summary>
        /// The Text ImportProfile has no space, while the Name starts in lower case.
        /// </summary>
        public static RoutedUICommand ImportProfile {get { return _CmdImportProfile;}}

        private static RoutedUICommand _CmdExportProfile = new RoutedUICommand("ExportProfile", "exportProfile", typeof(aldenoCommands));
        /// <summary>
        /// ExportProfile is a different instance from ExportToCsv, whose caption also speaks of
        /// exporting a profile.
        /// </summary>
        public static RoutedUICommand ExportProfile { get { return _CmdExportProfile; } }

        //Commands associated with cabient permissions

        private static RoutedUICommand _CmdEditPermissions = new RoutedUICommand("Edit Permissions", "editPermissions", typeof (aldenoCommands));
        /// <summary>
        /// Edit Permissions is separate from EditAccess further down, which has a flag and
        /// handlers; this command has neither.
        /// </summary>
        public static RoutedUICommand EditPermissions { get { return _CmdEditPermissions; } }

        private static RoutedUICommand _CmdFocusGridView = new RoutedUICommand("Focus GridView", "focusGridView", typeof (aldenoCommands));
        public static RoutedUICommand FocusGridView { get { return _CmdFocusGridView; } }


        // Misk commands
        private static RoutedUICommand _CmdShowUtilities = new RoutedUICommand("Show Utilities", "showUtilities", typeof (aldenoCommands));
        public static RoutedUICommand ShowUtilities { get { return _CmdShowUtilities; } }

        private static RoutedUICommand _CmdCreateNewWindow = new RoutedUICommand("Create New Window", "createNewWindow", typeof (aldenoCommands));
        public static RoutedUICommand CreateNewWindow { get { return _CmdCreateNewWindow; } }

        private static RoutedUICommand _CmdUpdateItemsCount = new RoutedUICommand("Update Items Count", "updateItemsCount", typeof (aldenoCommands));
        /// <summary>
        /// Update Items Count has a spaced Text, while the system message count command below runs
        /// its words together.
        /// </summary>
        public static RoutedUICommand UpdateItemsCount { get { return _CmdUpdateItemsCount; } }

        private static RoutedUICommand _CmdUpdateSystemMessageCount = new RoutedUICommand("UpdateSystemMessageCount", "UpdateSystemMessageCount", typeof (aldenoCommands));
        /// <summary>
        /// Text and Name are equal and unspaced, so a MenuItem caption taken from the command shows
        /// the joined word.
        /// </summary>
        public static RoutedUICommand UpdateSystemMessageCount {get {return _CmdUpdateSystemMessageCount;}}

        private static RoutedUICommand _CmdShowHideSystemMessages = new RoutedUICommand("ShowHideSystemMessages", "ShowHideSystemMessages", typeof (aldenoCommands));
        public static RoutedUICommand ShowHideSystemMessages {get {return _CmdShowHideSystemMessages;}}

        /// <summary>
        /// Created without text, name or owner type, like the other bare commands below.
        /// </summary>
        private static RoutedUICommand _CmdDeleteSystemMessage = new RoutedUICommand();
        public static RoutedUICommand DeleteSystemMessage { get { return _CmdDeleteSystemMessage; } }

        private static RoutedUICommand _CmdExpandAll = new RoutedUICommand();
        /// <summary>
        /// ExpandAll and CollapseAll are bare commands, so a source bound to either of them shows
        /// no caption from the command itself.
        /// </summary>
        public static RoutedUICommand ExpandAll { get { return _CmdExpandAll;}}

        private static RoutedUICommand _CmdCollapseAll = new RoutedUICommand();
        public static RoutedUICommand CollapseAll {get { return _CmdCollapseAll;}}

        private static RoutedUICommand _CmdExportToCsv = new RoutedUICommand("Export Profile to CSV", "exportToCsv", typeof (aldenoCommands));
        /// <summary>
        /// The Text speaks of exporting a profile to CSV, while the property is just ExportToCsv; a
        /// default MenuItem caption shows the Text.
        /// </summary>
        public static RoutedUICommand ExportToCsv { get { return _CmdExportToCsv; } }

        private static RoutedUICommand _CmdExportToWindows = new RoutedUICommand("Export to Windows", "exportToWindows", typeof (aldenoCommands));
        /// <summary>
        /// The import and export commands at this point each stand alone; none has a flag or
        /// handler here.
        /// </summary>
        public static RoutedUICommand ExportToWindows { get { return _CmdExportToWindows; } }

        private static RoutedUICommand _CmdImportFromWindows = new RoutedUICommand("Import from Windows", "importFromWindows", typeof (aldenoCommands));
        public static RoutedUICommand ImportFromWindows { get { return _CmdImportFromWindows; } }

        private static RoutedUICommand _CmdImportFromCSV = new RoutedUICommand("Import from CSV", "importFromCSV", typeof (aldenoCommands));
        public static RoutedUICommand ImportFromCSV { get { return _CmdImportFromCSV; } }

        private static RoutedUICommand _CmdStoreItems = new RoutedUICommand("Store Items", "storeItems", typeof (aldenoCommands));
        public static RoutedUICommand StoreItems { get { return _CmdStoreItems; } }

        //Commands associated with Workflow
        private static RoutedUICommand _CmdAssignToUser = new RoutedUICommand("Assign to User", "assignToUser", typeof (aldenoCommands));
        /// <summary>
        /// The workflow block starts here: its first three commands carry captions and names, and
        /// the ones from SetWorkflowOutlookGroupVisible onward are bare.
        /// </summary>
        public static RoutedUICommand AssignToUser { get { return _CmdAssignToUser; } }

        private static RoutedUICommand _CmdFinishWorkflow = new RoutedUICommand("Finish Workflow", "finishWorkflow", typeof (aldenoCommands));
        public static RoutedUICommand FinishWorkflow { get { return _CmdFinishWorkflow; } }

        private static RoutedUICommand _CmdHandleWorkflowItems = new RoutedUICommand("HandleWorkflowItems", "handleWorkflowItems", typeof (aldenoCommands));
        /// <summary>
        /// The Text HandleWorkflowItems runs the words together, while the Name starts in lower
        /// case.
        /// </summary>
        public static RoutedUICommand HandleWorkflowItems { get { return _CmdHandleWorkflowItems; } }

        /// <summary>
        /// This and the workflow commands that follow carry no text or name, so menus bound to them
        /// need their own captions.
        /// </summary>
        private static RoutedUICommand _CmdSetWorkflowOutlookGroupVisible = new RoutedUICommand();
        public static RoutedUICommand SetWorkflowOutlookGroupVisible { get { return _CmdSetWorkflowOutlookGroupVisible; } }


        private static RoutedUICommand _CmdManageWorkflows = new RoutedUICommand();
        public static RoutedUICommand ManageWorkflows { get { return _CmdManageWorkflows; } }

        private static RoutedUICommand _CmdNewWorkflow = new RoutedUICommand();
        public static RoutedUICommand NewWorkflow { get { return _CmdNewWorkflow; } }

        private static RoutedUICommand _CmdEditWorkflow = new RoutedUICommand();
        public static RoutedUICommand EditWorkflow { get { return _CmdEditWorkflow; } }

        private static RoutedUICommand _CmdDeleteWorkflow = new RoutedUICommand();
        public static RoutedUICommand DeleteWorkflow { get { return _CmdDeleteWorkflow; } }

        private static RoutedUICommand _CmdSaveWorkflow = new RoutedUICommand();
        public static RoutedUICommand SaveWorkflow { get { return _CmdSaveWorkflow; } }

        private static RoutedUICommand _CmdCancelWorkflow = new RoutedUICommand();
        public static RoutedUICommand CancelWorkflow { get { return _CmdCancelWorkflow; } }


        private static RoutedUICommand _CmdStartNewWorkflow = new RoutedUICommand();
        public static RoutedUICommand StartNewWorkflow { get { return _CmdStartNewWorkflow; } }

        private static RoutedUICommand _CmdStartNewWorkflowExistingDoc = new RoutedUICommand();
        public static RoutedUICommand StartNewWorkflowExistingDoc { get { return _CmdStartNewWorkflowExistingDoc; } }

        private static RoutedUICommand _CmdStartContinueExistingWorkflow = new RoutedUICommand();
        /// <summary>
        /// The field name adds Start, while the property is ContinueExistingWorkflow; bindings must
        /// use the property name.
        /// </summary>
        public static RoutedUICommand ContinueExistingWorkflow { get { return _CmdStartContinueExistingWorkflow; } }

        private static RoutedUICommand _CmdUpdateAssignedWorkflowCount = new RoutedUICommand();
        public static RoutedUICommand UpdateAssignedWorkflowCount { get { return _CmdUpdateAssignedWorkflowCount; } }

        private static RoutedUICommand _CmdHandleAdvancedWorkflowItems = new RoutedUICommand();
        public static RoutedUICommand HandleAdvancedWorkflowItems { get { return _CmdHandleAdvancedWorkflowItems; } }

        private static RoutedUICommand _CmdExportWorkflow = new RoutedUICommand();
        public static RoutedUICommand ExportWorkflow { get { return _CmdExportWorkflow; } }

        private static RoutedUICommand _CmdImportWorkflow = new RoutedUICommand();
        public static RoutedUICommand ImportWorkflow { get { return _CmdImportWorkflow; } }



        //Commands associated with search
        private static RoutedUICommand _CmdShowAdvancedSearchHelp = new RoutedUICommand("Show Advanced Search Help", "showAdvancedSearchHelp", typeof (aldenoCommands));
        public static RoutedUICommand ShowAdvancedSearchHelp { get { return _CmdShowAdvancedSearchHelp; } }



        private static RoutedUICommand _CmdShowSearchBar = new RoutedUICommand("Show Search Bar", "showSearchBar", typeof (aldenoCommands));
        public static RoutedUICommand ShowSearchBar { get { return _CmdShowSearchBar; } }

        //Commands associated with show advanced search
        private static RoutedUICommand _CmdShowAdvancedSearch = new RoutedUICommand("Show Advanced Search", "showAdvancedSearch", typeof (aldenoCommands));
        /// <summary>
        /// Show Advanced Search is a distinct instance from PerformAdvancedSearch below, so
        /// handling one does not raise the other.
        /// </summary>
        public static RoutedUICommand ShowAdvancedSearch { get { return _CmdShowAdvancedSearch; } }

        private static RoutedUICommand _CmdSaveSearch = new RoutedUICommand("Save Search", "saveSearch", typeof (aldenoCommands));
        /// <summary>
        /// Save, Rename and Delete Search are three separate commands, and no shared flag ties them
        /// together.
        /// </summary>
        public static RoutedUICommand SaveSearch { get { return _CmdSaveSearch; } }

        private static RoutedUICommand _CmdRenameSearch = new RoutedUICommand("Rename Search", "renameSearch", typeof (aldenoCommands));
        public static RoutedUICommand RenameSearch { get { return _CmdRenameSearch; } }

        private static RoutedUICommand _CmdDeleteSearch = new RoutedUICommand("Delete Search", "deleteSearch", typeof (aldenoCommands));
        public static RoutedUICommand DeleteSearch { get { return _CmdDeleteSearch; } }

        private static RoutedUICommand _CmdCancelSearch = new RoutedUICommand("Cancel Search", "cancelSearch", typeof(aldenoCommands));
        /// <summary>
        /// Cancel Search is distinct from CancelWorkflow above, so each needs its own binding.
        /// </summary>
        public static RoutedUICommand CancelSearch { get { return _CmdCancelSearch; } }

        private static RoutedUICommand _CmdLoadQuickSearch = new RoutedUICommand("Load Quick Search", "loadQuickSearch", typeof(aldenoCommands));
        public static RoutedUICommand LoadQuickSearch { get { return _CmdLoadQuickSearch; } }



        private static RoutedUICommand _CmdPerformAdvancedSearch = new RoutedUICommand("Perform Advanced Search", "performAdvancedSearch", typeof (aldenoCommands));
        /// <summary>
        /// The quick and advanced searches each have their own perform command, so a binding for
        /// one leaves the other unhandled.
        /// </summary>
        public static RoutedUICommand PerformAdvancedSearch { get { return _CmdPerformAdvancedSearch; } }

        private static RoutedUICommand _CmdPerformQuickSearch = new RoutedUICommand("Perform Quick Search", "performQuickSearch", typeof (aldenoCommands));
        public static RoutedUICommand PerformQuickSearch { get { return _CmdPerformQuickSearch; } }

        //Misc commands
        private static RoutedUICommand _CmdGoToLocation = new RoutedUICommand("Go To Location", "goToLocation", typeof (aldenoCommands));
        public static RoutedUICommand GoToLocation { get { return _CmdGoToLocation; } }

        private static RoutedUICommand _CmdGoToItem = new RoutedUICommand();
        /// <summary>
        /// GoToItem is a bare command, unlike GoToLocation above, which has a caption and a name.
        /// </summary>
        public static RoutedUICommand GoToItem { get { return _CmdGoToItem; } }

        private static RoutedUICommand _CmdHideMainWaitDialog = new RoutedUICommand("Hide Main Wait Dialog", "hideMainWaitDialog", typeof (aldenoCommands));
        /// <summary>
        /// Show and Hide Main Wait Dialog are two separate commands rather than one toggle, and a
        /// caller picks one by instance.
        /// </summary>
        public static RoutedUICommand HideMainWaitDialog { get { return _CmdHideMainWaitDialog; } }

        private static RoutedUICommand _CmdShowMainWaitDialog = new RoutedUICommand("Show Main Wait Dialog", "showMainWaitDialog", typeof (aldenoCommands));
        public static RoutedUICommand ShowMainWaitDialog { get { return _CmdShowMainWaitDialog; } }

        //Misc commands
        private static RoutedUICommand _CmdShowHideOutlookPane = new RoutedUICommand("Show Hide Cabinet Tree", "ShowHideOutlookPane", typeof (aldenoCommands));
        /// <summary>
        /// The Text reads Show Hide Cabinet Tree, while the Name follows the property name rather
        /// than the caption.
        /// </summary>
        public static RoutedUICommand ShowHideOutlookPane { get { return _CmdShowHideOutlookPane; } }

        private static RoutedUICommand _CmdShowHideFileList = new RoutedUICommand("Show Hide File List", "showHideFileList", typeof (aldenoCommands));
        public static RoutedUICommand ShowHideFileList { get { return _CmdShowHideFileList; } }

        private static RoutedUICommand _CmdShowHideDetailsView = new RoutedUICommand("Show Hide Details View", "showHideDetailsView", typeof (aldenoCommands));
        public static RoutedUICommand ShowHideDetailsView { get { return _CmdShowHideDetailsView; } }

        private static RoutedUICommand _CmdShowHideDownloadStatus = new RoutedUICommand("Show Hide Download Status", "showHideDownloadStatus", typeof (aldenoCommands));
        public static RoutedUICommand ShowHideDownloadStatus { get { return _CmdShowHideDownloadStatus; } }

        private static RoutedUICommand _CmdShowHideStatusBar = new RoutedUICommand("Show Hide Status Bar", "showHideStatusBar", typeof (aldenoCommands));
        public static RoutedUICommand ShowHideStatusBar { get { return _CmdShowHideStatusBar; } }

        private static RoutedUICommand _CmdShowHideProfileView = new RoutedUICommand("Show Hide Profile View", "showHideProfileView", typeof (aldenoCommands));
        /// <summary>
        /// TogglePreviewExpand below reuses this command's Text and Name, but the two remain
        /// separate instances.
        /// </summary>
        public static RoutedUICommand ShowHideProfileView { get { return _CmdShowHideProfileView; } }

        private static RoutedUICommand _CmdShowHideColumnCheckOutStatus = new RoutedUICommand("ShowHideColumnCheckOutStatus", "ShowHideColumnCheckOutStatus", typeof (aldenoCommands));
        /// <summary>
        /// Text and Name both equal the property name, with no spaces.
        /// </summary>
        public static RoutedUICommand ShowHideColumnCheckOutStatus {get {return _CmdShowHideColumnCheckOutStatus;}}

        /// <summary>
        /// The text and name include "Check" even though the member is about the tag status column.
        /// </summary>
        private static RoutedUICommand _CmdShowHideColumnTagStatus = new RoutedUICommand("ShowHideColumnCheckTagStatus", "ShowHideColumnCheckTagStatus", typeof (aldenoCommands));
        public static RoutedUICommand ShowHideColumnTagStatus {get {return _CmdShowHideColumnTagStatus;}}

        /// <summary>
        /// Created without text, name or owner type.
        /// </summary>
        private static RoutedUICommand _CmdShowHideColumnCommentStatus = new RoutedUICommand();
        public static RoutedUICommand ShowHideColumnCommentStatus {get {return _CmdShowHideColumnCommentStatus;}}

        private static RoutedUICommand _CmdShowHideColumnWorkflowStatus = new RoutedUICommand();
        public static RoutedUICommand ShowHideColumnWorkflowStatus {get {return _CmdShowHideColumnWorkflowStatus;}}

        private static RoutedUICommand _CmdShowHideColumnDateCreated = new RoutedUICommand("ShowHideColumnDateCreated", "ShowHideColumnDateCreated", typeof (aldenoCommands));
        public static RoutedUICommand ShowHideColumnDateCreated {get {return _CmdShowHideColumnDateCreated;}}

        private static RoutedUICommand _CmdShowHideColumnDateModified = new RoutedUICommand("ShowHideColumnDateModified", "ShowHideColumnDateModified", typeof (aldenoCommands));
        public static RoutedUICommand ShowHideColumnDateModified {get {return _CmdShowHideColumnDateModified;}}

        private static RoutedUICommand _CmdShowHideColumnSize = new RoutedUICommand("ShowHideColumnSize", "ShowHideColumnSize", typeof (aldenoCommands));
        public static RoutedUICommand ShowHideColumnSize {get {return _CmdShowHideColumnSize;}}

        private static RoutedUICommand _CmdShowHideColumnRetentionDate = new RoutedUICommand("ShowHideColumnRetentionDate", "ShowHideColumnRetentionDate", typeof (aldenoCommands));
        /// <summary>
        /// The retention date column command follows the same pattern as the date and size column
        /// commands above.
        /// </summary>
        public static RoutedUICommand ShowHideColumnRetentionDate { get { return _CmdShowHideColumnRetentionDate; } }


        //Tool Bar
        private static RoutedUICommand _CmdTogglePreviewExpand = new RoutedUICommand("Show Hide Profile View", "showHideProfileView", typeof (aldenoCommands));
        /// <summary>
        /// This command has the same Text and Name as ShowHideProfileView but is a separate object,
        /// so a CommandBinding for ShowHideProfileView does not handle it.
        /// </summary>
        public static RoutedUICommand TogglePreviewExpand { get { return _CmdTogglePreviewExpand; } }

        //misc commands.
        private static RoutedUICommand _CmdShowFishbowlIntegration = new RoutedUICommand("Show Fishbowl Integration", "showGetFishbowlLogin", typeof (aldenoCommands));
        /// <summary>
        /// The Name differs from the property name, so matching by Name needs the Name string, not
        /// the member name.
        /// </summary>
        public static RoutedUICommand ShowFishbowlIntegration { get { return _CmdShowFishbowlIntegration; } }

        private static RoutedUICommand _CmdHandleRetentionItems = new RoutedUICommand("HandleRetentionItems", "HandleRetentionItems", typeof (aldenoCommands));
        /// <summary>
        /// Text and Name are equal and upper-camel, with no spaces.
        /// </summary>
        public static RoutedUICommand HandleRetentionItems {get {return _CmdHandleRetentionItems;}}

        /// <summary>
        /// From here through SpecialOffers, each command's Text is the upper-camel form and its
        /// Name the lower-camel form of the same run of words.
        /// </summary>
        private static RoutedUICommand _CmdCreateMelreRaAccounts = new RoutedUICommand("CreateMelreRaAccounts", "createMelreRaAccounts", typeof (aldenoCommands));
        public static RoutedUICommand CreateMelreRaAccounts {get {return _CmdCreateMelreRaAccounts;}}

        private static RoutedUICommand _CmdMapToMelreRaAccounts = new RoutedUICommand("MapToMelreRaAccounts", "mapToMelreRaAccounts", typeof (aldenoCommands));
        public static RoutedUICommand MapToMelreRaAccounts {get {return _CmdMapToMelreRaAccounts;}}

        private static RoutedUICommand _CmdMelreRaSettings = new RoutedUICommand("MelreRaSettings", "melreRaSettings", typeof (aldenoCommands));
        public static RoutedUICommand MelreRaSettings {get {return _CmdMelreRaSettings;}}

        private static RoutedUICommand _CmdCreateNewMelreRaFolder = new RoutedUICommand("CreateNewMelreRaFolder", "createNewMelreRaFolder", typeof (aldenoCommands));
        public static RoutedUICommand CreateNewMelreRaFolder {get {return _CmdCreateNewMelreRaFolder;}}

        private static RoutedUICommand _CmdDeleteMelreRaFolder = new RoutedUICommand("DeleteMelreRaFolder", "deleteMelreRaFolder", typeof (aldenoCommands));
        public static RoutedUICommand DeleteMelreRaFolder {get {return _CmdDeleteMelreRaFolder;}}

        private static RoutedUICommand _CmdEditMelreRaFolderMapping = new RoutedUICommand("EditMelreRaFolderMapping", "editMelreRaFolderMapping", typeof (aldenoCommands));
        public static RoutedUICommand EditMelreRaFolderMapping {get {return _CmdEditMelreRaFolderMapping;}}

        private static RoutedUICommand _CmdClearMelreRaFolderMapping = new RoutedUICommand("ClearMelreRaFolderMapping", "clearMelreRaFolderMapping", typeof (aldenoCommands));
        public static RoutedUICommand ClearMelreRaFolderMapping {get {return _CmdClearMelreRaFolderMapping;}}

        private static RoutedUICommand _CmdRestoreMelreRaFolderMappings = new RoutedUICommand("RestoreMelreRaFolderMappings", "restoreMelreRaFolderMappings", typeof (aldenoCommands));
        public static RoutedUICommand RestoreMelreRaFolderMappings {get {return _CmdRestoreMelreRaFolderMappings;}}

        private static RoutedUICommand _CmdLoginToMelreRa = new RoutedUICommand("LoginToMelreRa", "loginToMelreRa", typeof (aldenoCommands));
        /// <summary>
        /// This login command and the logout after it are separate from LogIn and LogOut above,
        /// which have flags and handlers; these two have neither.
        /// </summary>
        public static RoutedUICommand LoginToMelreRa {get {return _CmdLoginToMelreRa;}}

        private static RoutedUICommand _CmdLogoutFromMelreRa = new RoutedUICommand("LogoutFromMelreRa", "logoutFromMelreRa", typeof (aldenoCommands));
        public static RoutedUICommand LogoutFromMelreRa {get {return _CmdLogoutFromMelreRa;}}

        private static RoutedUICommand _CmdSyncFromMelreRa = new RoutedUICommand("SyncFromMelreRa", "syncFromMelreRa", typeof (aldenoCommands));
        public static RoutedUICommand SyncFromMelreRa {get {return _CmdSyncFromMelreRa;}}

        private static RoutedUICommand _CmdShareFileToMelreRa = new RoutedUICommand("ShareFileToMelreRa", "shareFileToMelreRa", typeof (aldenoCommands));
        public static RoutedUICommand ShareFileToMelreRa {get {return _CmdShareFileToMelreRa;}}

        private static RoutedUICommand _CmdUpdateMelreRaLoginStatusBar = new RoutedUICommand("UpdateMelreRaLoginStatusBar", "updateMelreRaLoginStatusBar", typeof (aldenoCommands));
        public static RoutedUICommand UpdateMelreRaLoginStatusBar {get {return _CmdUpdateMelreRaLoginStatusBar;}}

        private static RoutedUICommand _CmdMelreRaVideo = new RoutedUICommand("WatchMelreRaVideo", "watchMelreRaVideo", typeof (aldenoCommands));
        /// <summary>
        /// The field is _CmdMelreRaVideo, but the property and the Text add Watch; bindings must
        /// use WatchMelreRaVideo.
        /// </summary>
        public static RoutedUICommand WatchMelreRaVideo {get {return _CmdMelreRaVideo;}}

        private static RoutedUICommand _CmdSpecialOffers = new RoutedUICommand("SpecialOffers", "specialOffers", typeof (aldenoCommands));
        public static RoutedUICommand SpecialOffers {get {return _CmdSpecialOffers;}}

        private static RoutedUICommand _CmdWatchedFileImports = new RoutedUICommand();
        /// <summary>
        /// WatchedFileImports and ManageRecognitions are bare commands, so any caption for them has
        /// to come from the control that binds them.
        /// </summary>
        public static RoutedUICommand WatchedFileImports { get { return _CmdWatchedFileImports; } }

        private static RoutedUICommand _CmdManageRecognitions = new RoutedUICommand();
        public static RoutedUICommand ManageRecognitions { get { return _CmdManageRecognitions; } }


        //Commands associated with context menu
        private static RoutedUICommand _CmdAddNewAlert = new RoutedUICommand("Add New Alert", "addNewAlert", typeof (aldenoCommands));
        /// <summary>
        /// In the context-menu block that starts here, MoveTo, SaveBookmark, NewFolder and
        /// DrawerProperties carry flags and handlers; the rest do not.
        /// </summary>
        public static RoutedUICommand AddNewAlert { get { return _CmdAddNewAlert; } }

        private static RoutedUICommand _CmdMoveTo = new RoutedUICommand("Move To", "moveTo", typeof (aldenoCommands));
        public static RoutedUICommand MoveTo { get { return _CmdMoveTo; } }
        public static bool MoveToAlowed { get; set; }

        /// <summary>
        /// Mirrors MoveToAlowed, which defaults to false.
        /// </summary>
        public static void CanExecuteMoveToCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: set MoveToAlowed to true and requery, and Move To becomes enabled; a click
            // then raises Executed, and the handler below shows its box.
            e.CanExecute = MoveToAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Shows a message box and then marks the command handled.
        /// </summary>
        public static void ExecuteMoveToCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Show is modal, so the Handled assignment below runs only after the user dismisses
            // the box.
            MessageBox.Show("moving the drawer to a diffrent cabient some day");
            e.Handled = true;
        }

        private static RoutedUICommand _CmdSaveBookmark = new RoutedUICommand("Save Bookmark", "saveBookmark", typeof (aldenoCommands));
        public static RoutedUICommand SaveBookmark { get { return _CmdSaveBookmark; } }
        public static bool SaveBookmarkAlowed { get; set; }

        /// <summary>
        /// Mirrors SaveBookmarkAlowed. Handled = true ends the query here.
        /// </summary>
        public static void CanExecuteSaveBookmarkCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The flag is read at each requery, so a change to SaveBookmarkAlowed takes effect
            // only when WPF next asks.
            e.CanExecute = SaveBookmarkAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Shows a message box and then stops routing.
        /// </summary>
        public static void ExecuteSaveBookmarkCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // No caption or owner is passed, so the box shows no title text and is not tied to a
            // particular window.
            MessageBox.Show("Book mark code goes here");
            e.Handled = true;
        }

        private static RoutedUICommand _CmdNewFolder = new RoutedUICommand("New Folder", "newFolder", typeof (aldenoCommands));
        public static RoutedUICommand NewFolder { get { return _CmdNewFolder; } }
        public static bool NewFolderAlowed { get; set; }

        /// <summary>
        /// Mirrors NewFolderAlowed, which defaults to false.
        /// </summary>
        public static void CanExecuteNewFolderCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: NewFolderAlowed false means CanExecute is false and any bound New Folder
            // item is greyed out; setting the flag true enables it at the next requery.
            e.CanExecute = NewFolderAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Shows a message box and then marks the command handled.
        /// </summary>
        public static void ExecuteNewFolderCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Sender and the command parameter are not read, so the same box appears from any
            // bound source.
            MessageBox.Show("one day I will create a new folder");
            e.Handled = true;
        }

        private static RoutedUICommand _CmdUnapplyTemplate = new RoutedUICommand("Remove Template", "unapplyTemplate", typeof (aldenoCommands));
        /// <summary>
        /// The Text says Remove Template while the Name and property say Unapply, so a default
        /// MenuItem caption reads Remove Template.
        /// </summary>
        public static RoutedUICommand UnapplyTemplate { get { return _CmdUnapplyTemplate; } }

        private static RoutedUICommand _CmdApplyTemplate = new RoutedUICommand("Apply Template", "applyTemplate", typeof (aldenoCommands));
        public static RoutedUICommand ApplyTemplate { get { return _CmdApplyTemplate; } }
        /// <summary>
        /// No handler in this class reads ApplyTemplateAlowed.
        /// </summary>
        public static bool ApplyTemplateAlowed { get; set; }

        /// <summary>
        /// The field is named for folders, but the public member is Paste with the text "Paste".
        /// </summary>
        private static RoutedUICommand _CmdPasteFolder = new RoutedUICommand("Paste", "PasteFolder", typeof (aldenoCommands));
        /// <summary>
        /// This command is separate from ApplicationCommands.Paste. A binding for the built-in
        /// Paste does not handle it, and Ctrl+V goes to the built-in command, because this one is
        /// created without gestures.
        /// </summary>
        public static RoutedUICommand Paste { get { return _CmdPasteFolder; } }


        private static RoutedUICommand _CmdRefreshItem = new RoutedUICommand("Refresh Item", "refreshItem", typeof (aldenoCommands));
        public static RoutedUICommand RefreshItem { get { return _CmdRefreshItem; } }

        private static RoutedUICommand _CmdSearchItem = new RoutedUICommand("Search Item", "searchItem", typeof (aldenoCommands));
        public static RoutedUICommand SearchItem { get { return _CmdSearchItem; } }

        private static RoutedUICommand _CmdDrawerProperties = new RoutedUICommand("Drawer Properties", "drawerProperties", typeof (aldenoCommands));
        public static RoutedUICommand DrawerProperties { get { return _CmdDrawerProperties; } }
        public static bool DrawerPropertiesAlowed { get; set; }

        /// <summary>
        /// Mirrors DrawerPropertiesAlowed. Handled = true keeps outer bindings out.
        /// </summary>
        public static void CanExecuteDrawerPropertiesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The result depends on the flag alone; the element that raised the query and any
            // parameter are ignored.
            e.CanExecute = DrawerPropertiesAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Shows a message box and then stops routing.
        /// </summary>
        public static void ExecuteDrawerPropertiesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            MessageBox.Show("pop a proerty dialog or show it I'm not shrue we might jsut depercate this one");
            e.Handled = true;
        }

        private static RoutedUICommand _CmdRename = new RoutedUICommand("Rename", "rename", typeof (aldenoCommands));
        public static RoutedUICommand Rename { get { return _CmdRename; } }

        //Outlook Bar Commands
        private static RoutedUICommand _CmdCut = new RoutedUICommand("Cut", "cut", typeof (aldenoCommands));
        /// <summary>
        /// This command is distinct from ApplicationCommands.Cut, and Ctrl+X belongs to the
        /// built-in command, since this one has no gestures.
        /// </summary>
        public static RoutedUICommand Cut { get { return _CmdCut; } }

        private static RoutedUICommand _CmdCopy = new RoutedUICommand("Copy", "copy", typeof (aldenoCommands));
        /// <summary>
        /// Likewise, this is distinct from ApplicationCommands.Copy, so Ctrl+C does not reach this
        /// command.
        /// </summary>
        public static RoutedUICommand Copy { get { return _CmdCopy; } }

        private static RoutedUICommand _CmdEditAccess = new RoutedUICommand("Edit Access", "editAccess", typeof (aldenoCommands));
        public static RoutedUICommand EditAccess { get { return _CmdEditAccess; } }
        public static bool EditAccessAlowed { get; set; }

        /// <summary>
        /// Mirrors EditAccessAlowed, which defaults to false.
        /// </summary>
        public static void CanExecuteEditAccessCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: EditAccessAlowed true gives CanExecute true, and a click on a bound Edit
            // Access item then reaches the Execute handler below.
            e.CanExecute = EditAccessAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the command handled.
        /// </summary>
        public static void ExecuteEditAccessCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private static RoutedUICommand _CmdDelete = new RoutedUICommand("Delete", "delete", typeof (aldenoCommands));
        /// <summary>
        /// Delete is separate from ApplicationCommands.Delete, so that command's Del key gesture
        /// never reaches this one.
        /// </summary>
        public static RoutedUICommand Delete { get { return _CmdDelete; } }

        private static RoutedUICommand _CmdDeleteEmptyFolders = new RoutedUICommand("Delete Empty Folders", "deleteEmptyFolders", typeof (aldenoCommands));
        /// <summary>
        /// Delete Empty Folders and Delete Empty Drawers are two commands, and each is bound on its
        /// own.
        /// </summary>
        public static RoutedUICommand DeleteEmptyFolders {get {return _CmdDeleteEmptyFolders;}}

        private static RoutedUICommand _CmdDeleteEmptyDrawers = new RoutedUICommand("Delete Empty Drawers", "deleteEmptyDrawers", typeof (aldenoCommands));
        public static RoutedUICommand DeleteEmptyDrawers {get {return _CmdDeleteEmptyDrawers;}}

        private static RoutedUICommand _CmdAuditLogs = new RoutedUICommand("Audit Logs", "auditLogs", typeof (aldenoCommands));
        /// <summary>
        /// Audit Logs and Doc Audit Logs are separate instances, so a binding for one does not
        /// handle the other.
        /// </summary>
        public static RoutedUICommand AuditLogs { get { return _CmdAuditLogs; } }

        private static RoutedUICommand _CmdDocAuditLogs = new RoutedUICommand("Doc Audit Logs", "docAuditLogs", typeof (aldenoCommands));
        public static RoutedUICommand DocAuditLogs { get { return _CmdDocAuditLogs; } }

        //Outlook Bar Deleted Items Commands
        private static RoutedUICommand _CmdCabinetDeletedItems = new RoutedUICommand("Deleted Items", "deletedItems", typeof (aldenoCommands));
        /// <summary>
        /// The cabinet, drawer and folder deleted-items commands share the same Text and Name, so
        /// only instance identity tells them apart, as with the MelreRa pair above.
        /// </summary>
        public static RoutedUICommand CabinetDeletedItems { get { return _CmdCabinetDeletedItems; } }

        private static RoutedUICommand _CmdDrawerDeletedItems = new RoutedUICommand("Deleted Items", "deletedItems", typeof (aldenoCommands));
        public static RoutedUICommand DrawerDeletedItems { get { return _CmdDrawerDeletedItems; } }

        private static RoutedUICommand _CmdFolderDeletedItems = new RoutedUICommand("Deleted Items", "deletedItems", typeof (aldenoCommands));
        public static RoutedUICommand FolderDeletedItems { get { return _CmdFolderDeletedItems; } }

        //Context Bar Commands
        private static RoutedUICommand _CmdSendToEvrinix = new RoutedUICommand("Send to Evrinix", "SendEvrinix", typeof (aldenoCommands));
        /// <summary>
        /// The Name is SendEvrinix, which is shorter than the property name SendToEvrinix.
        /// </summary>
        public static RoutedUICommand SendToEvrinix { get { return _CmdSendToEvrinix; } }
        public static bool SendToEvrinixAlowed { get; set; }

        /// <summary>
        /// Mirrors SendToEvrinixAlowed, which is false until some code sets it.
        /// </summary>
        public static void CanExecuteSendToEvrinixCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: SendToEvrinixAlowed false disables the command wherever this handler is
            // bound, and true enables it at the next requery.
            e.CanExecute = SendToEvrinixAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the command handled.
        /// </summary>
        public static void ExecuteSendToEvrinixCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private static RoutedUICommand _CmdSendToEvrinixExsisting = new RoutedUICommand("Send to exsisting evrinix package", "SendToEvrinixExsisting", typeof (aldenoCommands));
        public static RoutedUICommand SendToEvrinixExsisting { get { return _CmdSendToEvrinixExsisting; } }
        public static bool SendToEvrinixExsistingAlowed { get; set; }

        /// <summary>
        /// Mirrors SendToEvrinixExsistingAlowed. The "Exsisting" spelling is part of the member
        /// and Name strings.
        /// </summary>
        public static void CanExecuteSendToEvrinixExsistingCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SendToEvrinixExsistingAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the command handled.
        /// </summary>
        public static void ExecuteSendToEvrinixExsistingCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private static RoutedUICommand _CmdEvrinixLog = new RoutedUICommand("Open Evrinix log", "evrinixLog", typeof (aldenoCommands));
        public static RoutedUICommand EvrinixLog { get { return _CmdEvrinixLog; } }
        public static bool EvrinixLogAlowed { get; set; }

        /// <summary>
        /// Mirrors EvrinixLogAlowed, which defaults to false.
        /// </summary>
        public static void CanExecuteEvrinixLogCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // This follows the same pattern as the other Evrinix handlers: the flag alone decides
            // the result, and Handled ends the query here.
            e.CanExecute = EvrinixLogAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Only marks the command handled, so the command stops routing at this binding.
        /// </summary>
        public static void ExecuteEvrinixLogCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private static RoutedUICommand _CmdManageTemplates = new RoutedUICommand("Manage Templates", "manageTemplates", typeof (aldenoCommands));
        /// <summary>
        /// Manage Templates and Create Template are distinct from CabinetTemplates and from the
        /// apply and remove template commands.
        /// </summary>
        public static RoutedUICommand ManageTemplates { get { return _CmdManageTemplates; } }

        private static RoutedUICommand _CmdCreateTemplate =  new RoutedUICommand("Create Template", "createTemplate", typeof (aldenoCommands));
        public static RoutedUICommand CreateTemplate { get { return _CmdCreateTemplate; } }

        private static RoutedUICommand _CmdHandleServerError = new RoutedUICommand("Handle Server Error", "handleServerError", typeof (aldenoCommands));
        /// <summary>
        /// Handle Server Error has no flag or handler here, so whatever raises it needs a
        /// CommandBinding on its route before Executed does anything.
        /// </summary>
        public static RoutedUICommand HandleServerError {get {return _CmdHandleServerError;}}

        //Commands of the ShareFile, e-signature and automated workflow ribbon tools
        private static RoutedUICommand _CmdLoginToShareFile = new RoutedUICommand("Log In To ShareFile", "loginToShareFile", typeof (aldenoCommands));
        /// <summary>
        /// From here to the end of the class, every command has a spaced Text and a lower-camel
        /// Name, and none has a flag or handlers in this class.
        /// </summary>
        public static RoutedUICommand LoginToShareFile { get { return _CmdLoginToShareFile; } }

        private static RoutedUICommand _CmdLogoutOfShareFile = new RoutedUICommand("Log Out Of ShareFile", "logoutOfShareFile", typeof (aldenoCommands));
        /// <summary>
        /// This logout command is separate from LogOut and its flag above, so setting LogOutAlowed
        /// does not affect it.
        /// </summary>
        public static RoutedUICommand LogoutOfShareFile { get { return _CmdLogoutOfShareFile; } }

        private static RoutedUICommand _CmdMapShareFileFolders = new RoutedUICommand("Map ShareFile Folders", "mapShareFileFolders", typeof (aldenoCommands));
        public static RoutedUICommand MapShareFileFolders { get { return _CmdMapShareFileFolders; } }

        private static RoutedUICommand _CmdDeleteShareFileFolders = new RoutedUICommand("Delete ShareFile Folders", "deleteShareFileFolders", typeof (aldenoCommands));
        public static RoutedUICommand DeleteShareFileFolders { get { return _CmdDeleteShareFileFolders; } }

        private static RoutedUICommand _CmdShareFileWithEmail = new RoutedUICommand("Share File With Email", "shareFileWithEmail", typeof (aldenoCommands));
        public static RoutedUICommand ShareFileWithEmail { get { return _CmdShareFileWithEmail; } }

        private static RoutedUICommand _CmdShareFileWithLink = new RoutedUICommand("Share File With Link", "shareFileWithLink", typeof (aldenoCommands));
        public static RoutedUICommand ShareFileWithLink { get { return _CmdShareFileWithLink; } }

        private static RoutedUICommand _CmdShareFileRequestWithEmail = new RoutedUICommand("Request File With Email", "shareFileRequestWithEmail", typeof (aldenoCommands));
        public static RoutedUICommand ShareFileRequestWithEmail { get { return _CmdShareFileRequestWithEmail; } }

        private static RoutedUICommand _CmdShareFileRequestWithLink = new RoutedUICommand("Request File With Link", "shareFileRequestWithLink", typeof (aldenoCommands));
        public static RoutedUICommand ShareFileRequestWithLink { get { return _CmdShareFileRequestWithLink; } }

        private static RoutedUICommand _CmdSendToShareFile = new RoutedUICommand("Send To ShareFile", "sendToShareFile", typeof (aldenoCommands));
        public static RoutedUICommand SendToShareFile { get { return _CmdSendToShareFile; } }

        private static RoutedUICommand _CmdESignatureTemplates = new RoutedUICommand("E-Signature Templates", "eSignatureTemplates", typeof (aldenoCommands));
        public static RoutedUICommand ESignatureTemplates { get { return _CmdESignatureTemplates; } }

        private static RoutedUICommand _CmdESignatureLogOut = new RoutedUICommand("E-Signature Log Out", "eSignatureLogOut", typeof (aldenoCommands));
        public static RoutedUICommand ESignatureLogOut { get { return _CmdESignatureLogOut; } }

        private static RoutedUICommand _CmdShowLegacyWorkflow = new RoutedUICommand("Legacy Workflows", "showLegacyWorkflow", typeof (aldenoCommands));
        /// <summary>
        /// The legacy and automated workflow commands are distinct instances, and their captions
        /// differ from their property names.
        /// </summary>
        public static RoutedUICommand ShowLegacyWorkflow { get { return _CmdShowLegacyWorkflow; } }

        private static RoutedUICommand _CmdShowNewWorkflows = new RoutedUICommand("Automated Workflows", "showNewWorkflows", typeof (aldenoCommands));
        public static RoutedUICommand ShowNewWorkflows { get { return _CmdShowNewWorkflows; } }

        private static RoutedUICommand _CmdStartAutomatedWorkflowExistingDoc = new RoutedUICommand("Start Automated Workflow", "startAutomatedWorkflowExistingDoc", typeof (aldenoCommands));
        /// <summary>
        /// The Text drops ExistingDoc from the property name, while the Name keeps the full
        /// lower-camel string that matching by Name must use.
        /// </summary>
        public static RoutedUICommand StartAutomatedWorkflowExistingDoc { get { return _CmdStartAutomatedWorkflowExistingDoc; } }

        private static RoutedUICommand _CmdSelectAutomaticWorkflowExistingDoc = new RoutedUICommand("Select Automated Workflow", "selectAutomaticWorkflowExistingDoc", typeof (aldenoCommands));
        /// <summary>
        /// The Name and property say Automatic, while the Text says Automated.
        /// </summary>
        public static RoutedUICommand SelectAutomaticWorkflowExistingDoc { get { return _CmdSelectAutomaticWorkflowExistingDoc; } }

        private static RoutedUICommand _CmdGoToAutomatedWorkflowInstance = new RoutedUICommand("Go To Workflow Instance", "goToAutomatedWorkflowInstance", typeof (aldenoCommands));
        /// <summary>
        /// This is the last command in the class. Like all the others, it is created when the class
        /// is first touched, before the static constructor body runs.
        /// </summary>
        public static RoutedUICommand GoToAutomatedWorkflowInstance { get { return _CmdGoToAutomatedWorkflowInstance; } }
    }
}
