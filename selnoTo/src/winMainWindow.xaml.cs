/*
 * Registers this window's routed command handlers. Each Add…Bindings method appends CommandBinding
 * objects to the window's CommandBindings collection, pairing a command from aldenoCommands with
 * an Executed handler and, for most commands, a CanExecute handler; all handlers are defined
 * elsewhere in this partial class. Because the bindings sit on the window, a routed command raised
 * by any element inside it bubbles up to these handlers unless an inner element handles it first.
 * The methods are split by ribbon area (profiles, searches, show/hide, admin), and
 * AddAdminBindings also pulls in the user/group and cabinet groups. None of them checks for
 * bindings already present, so each group should be added only once.
 */
using System.Windows;
using System.Windows.Input;

using weldeRel.Classes;
using weldeRel.GUI;

using Infragistics.Windows.Ribbon;

namespace selnoTo
{
	/// <summary>
	/// Interaction logic for winMainWindow.xaml
	/// </summary>
	public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
	{

		/// <summary>
		/// Wires the profile commands. Each CanExecute handler decides whether the matching ribbon
		/// control is enabled, and WPF re-queries it whenever the command manager raises
		/// RequerySuggested, for example after focus or keyboard input changes.
		/// </summary>
		private void AddProfileBindings()
		{
			// The second argument runs when the command is invoked, and the third answers the
			// enabled query; the same two-handler pattern is used throughout this file.
			CommandBindings.Add(new CommandBinding(aldenoCommands.ListAttributes, ExecuteListAttributesCommand, CanExecuteListAttributesCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.RefreshProfiles, ExecuteRefreshProfilesCommand, CanExecuteRefreshProfilesCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.EditProfile, ExecuteEditProfileCommand, CanExecuteEditProfileCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.DeleteProfile, ExecuteDeleteProfileCommand, CanExecuteDeleteProfileCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.NewProfile, ExecuteNewProfileCommand, CanExecuteNewProfileCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ImportProfile, ExecuteImportProfileCommand, CanExecuteImportProfileCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ExportProfile, ExecuteExportProfileCommand, CanExecuteExportProfileCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ListProfiles, ExecuteListProfilesCommand, CanExecuteListProfilesCommand));
		}


		/// <summary>
		/// Wires the search commands, including the quick and advanced search entry points and the
		/// saved-search actions.
		/// </summary>
		private void AddSearchBindings()
		{
			CommandBindings.Add(new CommandBinding(aldenoCommands.SaveSearch, ExecuteSaveSearch, CanExecuteSaveSearchCommand));
			// RenameSearch has no CanExecute handler, and neither does CancelSearch below. In WPF
			// a binding with only an Executed handler reports the command as executable once the
			// query reaches it, so no state check in this class gates either command.
			CommandBindings.Add(new CommandBinding(aldenoCommands.RenameSearch, ExecuteRenameSearch));
			CommandBindings.Add(new CommandBinding(aldenoCommands.DeleteSearch, ExecuteDeleteSearch, CanExecuteDeleteSearchCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.GoToLocation, ExecuteGoToLocation, CanExecuteGoToLocationCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.CancelSearch, ExecuteCancelSearch));
			CommandBindings.Add(new CommandBinding(aldenoCommands.LoadQuickSearch, ExecuteLoadQuickSearch, CanExecuteLoadQuickSearchCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.PerformAdvancedSearch, ExecutePerformAdvancedSearch, CanExecutePerformAdvancedSearchCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.PerformQuickSearch, ExecutePerformQuickSearch, CanExecutePerformQuickSearchCommand));
		}


		/// <summary>
		/// Wires the pane and column visibility toggles and the main wait dialog. Each pane or
		/// column has its own command and handler pair. Adding a new column toggle therefore takes
		/// a command in aldenoCommands, an Execute and CanExecute handler in this class, and a line
		/// here.
		/// </summary>
		private void AddShowHideBindings()
		{
			CommandBindings.Add(new CommandBinding(aldenoCommands.ExpandAll, ExecuteExpandAllCommand, CanExecuteExpandAllCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.CollapseAll, ExecuteCollapseAllCommand, CanExecuteCollapseAllCommand));
			// TogglePreviewExpand has no CanExecute handler. The same holds for
			// ShowAdvancedSearchHelp and both wait dialog commands, so they stay available
			// whenever the routed query reaches this window.
			CommandBindings.Add(new CommandBinding(aldenoCommands.TogglePreviewExpand, ExecuteTogglePreviewExpand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowSearchBar, ExecuteShowSearchBar, CanExecuteShowSearchBarCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowAdvancedSearchHelp, ExecuteShowAdvancedSearchHelp));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowAdvancedSearch, ExecuteShowAdvancedSearch, CanExecuteShowAdvancedSearchCommand));
			// Hiding and showing the wait dialog are separate commands rather than one toggle, so
			// the caller chooses the resulting state explicitly instead of depending on the
			// current one.
			CommandBindings.Add(new CommandBinding(aldenoCommands.HideMainWaitDialog, ExecuteHideMainWaitDialog));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowMainWaitDialog, ExecuteShowMainWaitDialog));
			// The ShowHide… commands from here down each use one command per element. The Execute
			// handler flips that element, and the CanExecute handler controls whether the toggle
			// is offered.
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideOutlookPane, ExecuteShowHideOutlookPane, CanExecuteShowHideOutlookPaneCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideFileList, ExecuteShowHideFileList, CanExecuteShowHideFileListCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideDetailsView, ExecuteShowHideDetailsView, CanExecuteShowHideDetailsViewCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideDownloadStatus, ExecuteShowHideDownloadStatus, CanExecuteShowHideDownloadStatusCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideProfileView, ExecuteShowHideProfileView, CanExecuteShowHideProfileViewCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideStatusBar, ExecuteShowHideStatusBar, CanExecuteShowHideStatusBarCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideColumnCheckOutStatus, ExecuteShowHideColumnCheckOutStatus, CanExecuteShowHideColumnCheckOutStatusCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideColumnTagStatus, ExecuteShowHideColumnTagStatus, CanExecuteShowHideColumnTagStatusCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideColumnCommentStatus, ExecuteShowHideColumnCommentStatus, CanExecuteShowHideColumnCommentStatusCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideColumnWorkflowStatus, ExecuteShowHideColumnWorkflowStatus, CanExecuteShowHideColumnWorkflowStatusCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideColumnDateCreated, ExecuteShowHideColumnDateCreated, CanExecuteShowHideColumnDateCreatedCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideColumnDateModified, ExecuteShowHideColumnDateModified, CanExecuteShowHideColumnDateModifiedCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideColumnSize, ExecuteShowHideColumnSize, CanExecuteShowHideColumnSizeCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideColumnRetentionDate, ExecuteShowHideColumnRetentionDate, CanExecuteShowHideColumnRetentionDateCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowHideSystemMessages, ExecuteShowHideSystemMessages, CanExecuteShowHideSystemMessagesCommand));
		}


		/// <summary>
		/// Wires every administration command. It first delegates to AddUserAndGroupBindings and
		/// AddCabinetBindings, so calling either of those separately as well would put a second
		/// binding for the same commands into the collection.
		/// </summary>
		private void AddAdminBindings()
		{
			AddUserAndGroupBindings();
			AddCabinetBindings();
			// The handler names do not always match the command name. HandleRetentionItems maps to
			// ExecuteHandleRetentionCommand, while FtsSettings and OcrSettings map to
			// ExecuteManageFtsCommand and ExecuteManageOcrCommand. When tracing a command, follow
			// this table rather than the command's name.
			CommandBindings.Add(new CommandBinding(aldenoCommands.HandleRetentionItems, ExecuteHandleRetentionCommand, CanExecuteHandleRetentionCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.EditRetention, ExecuteEditRetentionCommand, CanExecuteEditRetentionCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.AuditLogs, ExecuteAuditLogsCommand, CanExecuteAuditLogsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.DocAuditLogs, ExecuteDocAuditLogsCommand, CanExecuteDocAuditLogsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.FileSessions, ExecuteFileSessionsCommand, CanExecuteFileSessionsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ServerBackup, ExecuteServerBackupCommand, CanExecuteServerBackupCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.FtsSettings, ExecuteManageFtsCommand, CanExecuteManageFtsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.OcrSettings, ExecuteManageOcrCommand, CanExecuteManageOcrCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ServerSettings, ExecuteServerSettingsCommand, CanExecuteServerSettingsCommand));
			// UpdateItemsCount and ShowUtilities have no CanExecute handler, so they are treated
			// as executable whenever the query reaches the window.
			CommandBindings.Add(new CommandBinding(aldenoCommands.UpdateItemsCount, ExecuteUpdateItemsCount));
			CommandBindings.Add(new CommandBinding(aldenoCommands.DrawerDeletedItems, ExecuteDrawerDeletedItemsCommand, CanExecuteDrawerDeletedItemsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.FolderDeletedItems, ExecuteFolderDeletedItemsCommand, CanExecuteFolderDeletedItemsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ShowUtilities, ExecuteShowUtilities));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ExportToWindows, ExecuteExportToWindows, CanExecuteExportToWindowsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ExportToCsv, ExecuteExportToCsv, CanExecuteExportToCsvCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ImportFromWindows, ExecuteImportFromWindows, CanExecuteImportFromWindowsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ImportFromCSV, ExecuteImportFromCSV, CanExecuteImportFromCSVCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.TerminateUserSessions, ExecuteTerminateUserSessionsCommand, CanExecuteTerminateUserSessionsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ApplyTemplate, ExecuteApplyTemplateCommand, CanExecuteApplyTemplateCommand));
			// UnapplyTemplate shares CanExecuteApplyTemplateCommand with ApplyTemplate. Both
			// commands are therefore enabled or disabled together, and any change to that handler
			// affects both.
			CommandBindings.Add(new CommandBinding(aldenoCommands.UnapplyTemplate, ExecuteUnapplyTemplateCommand, CanExecuteApplyTemplateCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.MassApplyTemplates, ExecuteMassApplyTemplatesCommand, CanExecuteMassApplyTemplatesCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.MassRemoveTemplates, ExecuteMassRemoveTemplatesCommand, CanExecuteMassRemoveTemplatesCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.CreateTemplate, ExecuteCreateTemplateCommand, CanExecuteCreateTemplateCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ManageTemplates, ExecuteManageTemplatesCommand, CanExecuteManageTemplatesCommand));
			// The queue handlers drop the Command suffix used by most handlers here, so search for
			// ExecuteOcrQueue and ExecuteFtsQueue by these exact names.
			CommandBindings.Add(new CommandBinding(aldenoCommands.OcrQueue, ExecuteOcrQueue, CanExecuteOcrQueue));
			CommandBindings.Add(new CommandBinding(aldenoCommands.FtsQueue, ExecuteFtsQueue, CanExecuteFtsQueue));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ActiveDirectoryImport, ExecuteActiveDirectoryImportCommand, CanExecuteActiveDirectoryImportCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.WatchedFileImports, ExecuteWatchedFileImportsCommand, CanExecuteWatchedFileImportsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ManageRecognitions, ExecuteManageRecognitionCommand, CanExecuteManageRecognitionCommand));
			// The CanExecute handlers for ImportDatabase, SystemUsage and CloudViewBackup are
			// spelled CanExecut… without the final e. Any rename of those methods has to keep
			// these references in step.
			CommandBindings.Add(new CommandBinding(aldenoCommands.ImportDatabase, ExecuteImportDatabaseCommand, CanExecutImportDatabaseCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.SystemUsage, ExecuteSystemUsageCommand, CanExecutSystemUsageCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.CloudViewBackup, ExecuteCloudViewBackupCommand, CanExecutCloudViewBackupCommand));
		}


		/// <summary>
		/// Wires the current user's own settings and password commands together with user and group
		/// management. It is called from AddAdminBindings, so these commands are registered
		/// whenever the admin group is.
		/// </summary>
		private void AddUserAndGroupBindings()
		{
			CommandBindings.Add(new CommandBinding(aldenoCommands.UserSettings, ExecuteUserSettingsCommand, CanExecuteUserSettingsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ChangePassword, ExecuteChangePasswordCommand, CanExecuteChangePasswordCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.ManageUsers, ExecuteManageUsersCommand, CanExecuteManageUsersCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.NewUser, ExecuteNewUserCommand, CanExecuteNewUserCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.NewGroup, ExecuteNewGroupCommand, CanExecuteNewGroupCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.EditUser, ExecuteEditUserCommand, CanExecuteEditUserCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.DeleteUser, ExecuteDeleteUserCommand, CanExecuteDeleteUserCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.RefreshUsers, ExecuteRefreshUsersCommand, CanExecuteRefreshUsersCommand));
		}


		/// <summary>
		/// Wires cabinet creation, editing, deletion, deleted-item views, templates and access
		/// rights. It is also called from AddAdminBindings.
		/// </summary>
		private void AddCabinetBindings()
		{
			CommandBindings.Add(new CommandBinding(aldenoCommands.NewCabinet, ExecuteNewCabinetCommand, CanExecuteNewCabinetCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.EditCabinet, ExecuteEditCabinetCommand, CanExecuteEditCabinetCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.DeleteCabinet, ExecuteDeleteCabinetCommand, CanExecuteDeleteCabinetCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.CabinetDeletedItems, ExecuteCabinetDeletedItemsCommand, CanExecuteCabinetDeletedItemsCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.CabinetTemplates, ExecuteCabinetTemplatesCommand, CanExecuteCabinetTemplatesCommand));
			CommandBindings.Add(new CommandBinding(aldenoCommands.CabinetDeleted, ExecuteCabinetDeletedCommand, CanExecuteCabinetDeletedCommand));
			// CabinetAccessRights is handled by ExecuteEditCabinetAccessRightsCommand and
			// CanExecuteEditCabinetAccessRightsCommand, whose names include Edit although the
			// command's name does not.
			CommandBindings.Add(new CommandBinding(aldenoCommands.CabinetAccessRights, ExecuteEditCabinetAccessRightsCommand, CanExecuteEditCabinetAccessRightsCommand));
		}
	}
}
