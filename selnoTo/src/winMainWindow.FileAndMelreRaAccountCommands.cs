/*
 * Implements the main window's routed command handlers for file actions (check in and out, email,
 * print, save as, tagging, retention) and for the MelreRa account features. Each CanExecute
 * handler works out availability from the active file or the current selection and its
 * permissions, then combines it with CanExecuteCommand(). The Execute handlers usually report
 * usage, then either act on the files directly or open a control through InitiateInPageDialog and
 * hook its CloseOutAction to refresh state once it closes. Slow work runs on Task or
 * BackgroundWorker threads, and UI updates are posted back through Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media.Converters;
using System.Windows.Media.Animation;

using Microsoft.Win32;
using Infragistics;

using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;

using weldeRel;
using weldeRel.Util;
using weldeRel.Settings;
using weldeRel.GUI;
using weldeRel.Ext;
using Draw = System.Drawing;

using weldeRel.GUI;
using weldeRel.Data;
using weldeRel.Classes;
using weldeRel.Classes.Util.MelreRa;

using melvaLia.GUI;
using melvaLia.GUI.Client;
using melvaLia.GUI.Client.UserControls;
using selnoTo.Pages;
using weldeRel.GUI.Client;
using System.Windows.Forms;
using Infragistics.Controls.Menus;

using System.Data.Common;

namespace selnoTo
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
	{
		#region COMMAND_HANDLER

		#region AldenoFileManagerWpfCommands.ServerBackup

		/// <summary>
		/// Only builds the backup control and shows it as an in-page dialog; this handler does
		/// nothing else.
		/// </summary>
		public void ExecuteServerBackupCommand(Object sender, ExecutedRoutedEventArgs e)
		{
			UserControlBackup uBackup = new UserControlBackup();
			InitiateInPageDialog(uBackup);

			e.Handled = true;
		}
		#endregion

		#region AldenoFileManagerWpfCommands.CheckIn

		/// <summary>
		/// Enabled only when the active file is checked out locally and the user may edit it. A
		/// file that does not implement IDocPermissions makes the `as` cast yield null, so the `==
		/// true` comparison gives false rather than throwing.
		/// </summary>
		public void CanExecuteCheckInCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
            AldenoFileModel activeFile = GetActiveFile();
            if (activeFile != null && activeFile.IsCheckedOut)
			{
				e.CanExecute = (activeFile as IDocPermissions)?.Permissions.UserCanEdit == true; 
			}	
			else
			{
				e.CanExecute = false;
			}

            // The window-wide check goes last as a pure AND, so it can veto a file that would
            // otherwise qualify but can never enable one that failed.
            e.CanExecute = CanExecuteCommand() && e.CanExecute;
			e.Handled = true;
		}

		public void ExecuteCheckInCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("checkIn");

            AldenoFileModel activeFile = GetActiveFile();
            if (activeFile != null)
            {
                // Checks in without asking when the user wants neither a prompt nor new-version
                // check-in, or when versioning is off on the server. Example: prompt off,
                // new-version on, versioning on gives false for both clauses, so the new-version
                // dialog is shown instead.
                if ( (!UserSettings.Instance.ShowCheckInFilePrompt && !UserSettings.Instance.CheckInFileAsNewVersion) || !ServerSettings.Instance.KeyEnabledVersioning )
                {
                    // CheckInFile runs off the UI thread. The requery is posted back to the
                    // dispatcher afterwards so WPF re-runs the CanExecute handlers; otherwise
                    // CheckIn and CheckOut could keep their old enabled state until the next input
                    // event.
                    Task.Factory.StartNew(() =>
                    {
                        activeFile.CheckInFile();

                        Dispatcher.BeginInvoke(new Action(() =>
                            {
                                CommandManager.InvalidateRequerySuggested();
                            }
                        ));
                    });
                }
                else
                {
                    // The control is handed the active file before it is shown.
                    UserControlStoreNewVersion uNewVersion = new UserControlStoreNewVersion();
                    uNewVersion.file = activeFile;
                    InitiateInPageDialog(uNewVersion);
                }
            }

			e.Handled = true;
		}

		#endregion

		#region AldenoFileManagerWpfCommands.CheckOut

		/// <summary>
		/// e.CanExecute starts false, so it turns true only when the file is checked out neither
		/// locally nor on the server, the user may edit it, and the workflow grants the current
		/// user the CheckOut right.
		/// </summary>
		public void CanExecuteCheckOutCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
            AldenoFileModel activeFile = GetActiveFile();
            if (activeFile != null && !activeFile.IsCheckedOut && !activeFile.IsCheckedOutOnServer )
            {
                if ((activeFile as IDocPermissions)?.Permissions.UserCanEdit == true &&
                    WorkflowUtility.UserHasRights(AldenoUser.Current.UserID, activeFile.Doc, WorkflowRight.CheckOut))
                {
                    e.CanExecute = true;
                }
            }

            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
		}

		public void ExecuteCheckOutCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AldenoFileModel activeFile = GetActiveFile();
            if (activeFile != null)
			{
                // A retention date still in the future, together with modify protection, blocks
                // check-out and shows a message; usage is then not reported. A past date, or
                // retention without modify protection, lets check-out go ahead.
                if (activeFile.RetentionDate > DateTime.Now && activeFile.RetentionProtectModify)
				{
                    System.Windows.MessageBox.Show(this, StringExt.GetStringFromResource("FILE_UNDER_RETENTION"), StringExt.GetStringFromResource("AldenoDocClientDecoratorUnableToCheckOutFileTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
				else
				{
                    AppUsageTracker.Report("checkOut");
                    activeFile.CheckOutFile();
				}
            }

			e.Handled = true;
		}
		#endregion

		#region AldenoFileManagerWpfCommands.CheckedOutFiles

		public void CanExecuteCheckedOutFilesCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = CanExecuteCommand();
			e.Handled = true;
		}

		public void ExecuteCheckedOutFilesCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("checkedOutFiles");

            // The lambda reads CheckedInFiles when the dialog closes, not when it is subscribed,
            // so it sees every file the user checked in while the dialog was open.
            UserControlCheckedOutFiles ucCheckedOutFiles = new UserControlCheckedOutFiles(CheckedOutFilesType.NoWarning);

            ucCheckedOutFiles.CloseOutAction += c =>
                {
                    UpdateCheckedOutFilesStatus(ucCheckedOutFiles.CheckedInFiles);
                };
            InitiateInPageDialog(ucCheckedOutFiles);
            e.Handled = true;
		}
		#endregion

		#region AldenoFileManagerWpfCommands.FileSessions

		public void CanExecuteFileSessionsCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
			// Requires the current user's effective right to administer file sessions as well as
			// the window-wide check.
			e.CanExecute = AldenoUser.Current.EffectivePermissions.CanAdminFileSessions && CanExecuteCommand();
			e.Handled = true;
		}

		public void ExecuteFileSessionsCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("fileSessions");

			UserControlFileSessions uFileSessions = new UserControlFileSessions();
            InitiateInPageDialog(uFileSessions);
            e.Handled = true;
        }
        #endregion

		#region AldenoFileManagerWpfCommands.EmailFile

		/// <summary>
		/// Enabled when at least one file is selected and every selected item is non-null and
		/// openable. Example: three files where the second has UserCanOpen false; the loop breaks
		/// there and the result is false.
		/// </summary>
		public void CanExecuteEmailFileCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;

			List<AldenoFileModel> theFiles = GetSelectedFiles();

			if (theFiles.Count > 0)
			{
				e.CanExecute = true;
				foreach (IDocPermissions file in theFiles)
				{
					if (file == null || file.Permissions.UserCanOpen == false)
					{
						e.CanExecute = false;
						break;
					}
				}
			}

            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
		}

		public void ExecuteEmailFileCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("emailFile");

            List<AldenoFileModel> theFiles = GetSelectedFiles();

			if ((theFiles != null) && (theFiles.Count > 0))
			{
				// A single file uses its own EmailFile, while several files go through one
				// BatchEmail call.
				if (theFiles.Count == 1)
				{
					theFiles[0].EmailFile();
				}
				else
				{
					ClientFileManager.Instance.BatchEmail(theFiles);
				}
			}

			e.Handled = true;
		}
		#endregion

		#region AldenoFileManagerWpfCommands.PrintFile

		/// <summary>
		/// Same rule as email: a non-empty selection in which every file may be opened.
		/// </summary>
		public void CanExecutePrintFileCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;

			List<AldenoFileModel> theFiles = GetSelectedFiles();

			if (theFiles.Count > 0)
			{
				e.CanExecute = true;
				foreach (IDocPermissions file in theFiles)
				{
					if (file == null || file.Permissions.UserCanOpen == false)
					{
						e.CanExecute = false;
						break;
					}
				}
			}

            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
		}

		public void ExecutePrintFileCommand(Object sender, ExecutedRoutedEventArgs e)
		{
			List<AldenoFileModel> theFiles = GetSelectedFiles();

			if (theFiles.Count > 0)
			{
				// The printer picker is modal and owned by the main window, so ShowDialog blocks
				// until it closes. A null SelectedPrinter means no choice was made, and nothing is
				// printed.
				UserControlPrinterSelection printers = new UserControlPrinterSelection();
				Window modalWindow = new WindowModalDialog(printers, StringExt.GetStringFromResource("UserControlTaggedFilesPrintDocumentsSelect")) { Owner = System.Windows.Application.Current.MainWindow };
                modalWindow.ShowDialog();

				if (printers.SelectedPrinter != null)
				{
					if(theFiles.Count == 1)
					{
						// The single-file path passes the printer name through the static
						// ClientFileManager.SelectedPrinter before PrintFile. The batch path
						// passes the printer object as an argument.
						ClientFileManager.SelectedPrinter = printers.SelectedPrinter.Name;
						theFiles[0].PrintFile();
					}
					else
					{
						ClientFileManager.Instance.BatchPrint(theFiles, printers.SelectedPrinter);
					}
				}
			}

			e.Handled = true;
		}
		#endregion

		#region AldenoFileManagerWpfCommands.SaveAs

		public void CanExecuteSaveAsCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
            AldenoFileModel activeFile = GetActiveFile();
            if (activeFile != null)
            {
                if ( (activeFile as IDocPermissions)?.Permissions.UserCanOpen == true )
                {
                    e.CanExecute = true;
                }
            }

            // Availability depends on the active file's open permission, while the Execute handler
            // works on the selected files. CanExecuteCommand gets (false, true) here, whereas the
            // other handlers call it with no arguments.
            e.CanExecute = CanExecuteCommand(false,true) && e.CanExecute;
            e.Handled = true;
		}

		public void ExecuteSaveAsCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("download");

            List<AldenoFileModel> theFiles = GetSelectedFiles();

			if (theFiles.Count > 0)
			{
                // One file uses its own SaveAsFile. Several files need a target folder first: the
                // picker opens at the desktop, BatchSave runs only on OK, and the using block
                // disposes the dialog either way.
                if (theFiles.Count == 1)
                    theFiles[0].SaveAsFile();
                else
                {
                    using (FolderBrowserDialog folderBrowser = new FolderBrowserDialog())
                    {
                        folderBrowser.RootFolder = System.Environment.SpecialFolder.Desktop;
                        folderBrowser.ShowNewFolderButton = true;

                        if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            ClientFileManager.Instance.BatchSave(theFiles, folderBrowser.SelectedPath);
                        }
                    }
                }
			}

			e.Handled = true;
		}

		#endregion

		#region AldenoFileManagerWpfCommands.TagFile

		/// <summary>
		/// Tagging uses the same openable-selection rule as email and print.
		/// </summary>
		public void CanExecuteTagFileCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;

			List<AldenoFileModel> theFiles = GetSelectedFiles();

			if (theFiles.Count > 0)
			{
				e.CanExecute = true;
				foreach (IDocPermissions file in theFiles)
				{
					if (file == null || file.Permissions.UserCanOpen == false)
					{
						e.CanExecute = false;
						break;
					}
				}
			}

			e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
		}

		public void ExecuteTagFileCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("tagItem");

            List<AldenoFileModel> theFiles = GetSelectedFiles();

			if ((theFiles != null) && (theFiles.Count > 0))
			{
				// Each selected file is tagged on its own; there is no batch call.
				theFiles.ForEach(i => i.TagFile());
			}

			e.Handled = true;
		}

		#endregion

		#region AldenoFileManagerWpfCommands.UnTagFile
		public void CanExecuteUnTagFileCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
			List<AldenoFileModel> theFiles = GetSelectedFiles();

            // Enabled if any selected file is tagged, so a mixed selection qualifies. UnTagFile is
            // then called on every selected file, including the untagged ones.
            e.CanExecute = CanExecuteCommand() && theFiles.Count > 0 && theFiles.Exists(i => i.IsTagged == true);
            e.Handled = true;
		}

		public void ExecuteUnTagFileCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("untageItem");

            List<AldenoFileModel> theFiles = GetSelectedFiles();

			if ((theFiles != null) && (theFiles.Count > 0))
			{
				theFiles.ForEach(i => i.UnTagFile());
			}

			e.Handled = true;
		}
		#endregion

		#region AldenoFileManagerWpfCommands.ShowTagedFiles

		public void CanExecuteShowTagedFilesCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
			// UserDecorator is checked for null before it is asked for a count. A count of zero
			// disables the command.
			e.CanExecute = CanExecuteCommand() && UserDecorator != null && UserDecorator.GetTaggedFileCount() > 0;
			e.Handled = true;
		}

		public void ExecuteShowTagedFilesCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("viewTagged");

            // The tagged list is fetched once, when the dialog opens. On close, the active tree
            // node is refreshed so that tag changes made in the dialog appear.
            var taggedFiles = UserDecorator.GetTaggedFiles();
            UserControlTaggedFiles uTaggedFiles = new UserControlTaggedFiles(taggedFiles);

            uTaggedFiles.CloseOutAction += c =>
                {
                    GetActiveTreeNode().Refresh();
                };
            InitiateInPageDialog(uTaggedFiles);
            e.Handled = true;
        }
        #endregion

		#region AldenoFileManagerWpfCommands.EditRetention

		public void CanExecuteEditRetentionCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
            e.CanExecute = false;

            // Retention covers drawers, folders and files. Every selected item must allow edit,
            // and an empty selection leaves the command disabled.
            List<AldenoDocModel> docs = GetSelectedDrawersFoldersFiles();

            if (docs.Count > 0)
            {
                e.CanExecute = docs.TrueForAll(i => (i as IDocPermissions).Permissions.UserCanEdit == true);
            }

			// Retention also has to be enabled by the server key.
			e.CanExecute = e.CanExecute && CanExecuteCommand() && ServerSettings.Instance.KeyEnabledRetention; 
            e.Handled = true;
		}

		public void ExecuteEditRetentionCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("manageRetention");

			var docs = GetSelectedDrawersFoldersFiles();

			if (docs != null && docs.Count > 0)
			{
                // Get a "browse" doc
                AldenoDocModel docToEdit = docs.Count == 1 ? docs[0] : new AldenoDocModel(new AldenoFile());

                // With one selection, the dialog edits that doc itself. With several, it edits a
                // blank doc built around a new AldenoFile, whose values are then copied onto each
                // selected item.
                UserControlEditDocRetention ucRet = new UserControlEditDocRetention(docToEdit);
                ucRet.CloseOutAction += c =>
                    {
                        // Nothing is saved unless the close result is true.
                        if (c == true)
                        {
                            // Saving runs on a BackgroundWorker so the UI does not wait on the
                            // database or server. For a single doc, ucRet.Doc is both source and
                            // target, so its own edited values are written back.
                            BackgroundWorker backgroundWorker = new BackgroundWorker();
                            backgroundWorker.DoWork += (a, b) =>
                                {
                                    if (docs.Count > 1)
                                    {
                                        docs.ForEach(doc =>
                                            {
                                                SaveDocRetention(ucRet.Doc, doc);
                                            });
                                    }
                                    else
                                    {
                                        SaveDocRetention(ucRet.Doc, ucRet.Doc as AldenoDocModel);
                                    }
                                };
                            backgroundWorker.RunWorkerAsync();
                        }
                    };

                InitiateInPageDialog(ucRet);
            }

            e.Handled = true;
		}

        /// <summary>
        /// Copies the four retention fields, then saves through the path for the doc's concrete
        /// type. A doc that is neither a file nor a directory gets the fields set but is not saved.
        /// </summary>
        private void SaveDocRetention(IDocumentRetention retentionToSet, AldenoDocModel doc)
        {
            doc.RetentionDate = retentionToSet.RetentionDate;
            doc.RetentionProtectDelete = retentionToSet.RetentionProtectDelete;
            doc.RetentionProtectModify = retentionToSet.RetentionProtectModify;
            doc.RetentionSuggestedAction = retentionToSet.RetentionSuggestedAction;

            if (doc is AldenoFileModel)
            {
                (doc as AldenoFileModel).SaveFileToDB();
            }
            else if (doc is AldenoDirectoryModel)
            {
                // Directories store a relative period as an offset from DateTime.MinValue
                // (0001-01-01). Example: 2 years, 3 months and 0 days gives 0003-04-01. This
                // replaces the date that was copied from the source above.
                doc.RetentionDate = (DateTime.MinValue).AddYears(retentionToSet.RetentionDateYears).AddMonths(retentionToSet.RetentionDateMonths).AddDays(retentionToSet.RetentionDateDays);
                (doc as AldenoDirectoryModel).SaveToServer();
            }
        }
		#endregion

		#region AldenoFileManagerWpfCommands.HandleRetention

		public void CanExecuteHandleRetentionCommand(Object sender, CanExecuteRoutedEventArgs e)
		{
			// Needs retention enabled on the server and the user's right to administer retention
			// items; otherwise e.CanExecute keeps its false default.
			if ( ServerSettings.Instance.KeyEnabledRetention && AldenoUser.Current.EffectivePermissions.CanAdminRetentionItems)
			{
                e.CanExecute = true;
			}

            e.CanExecute = e.CanExecute && CanExecuteCommand();
            e.Handled = true;
		}

		public void ExecuteHandleRetentionCommand(Object sender, ExecutedRoutedEventArgs e)
		{
            AppUsageTracker.Report("manageRetention");

			// UpdateRetentionMessages is handed to the control as a callback. Stretch alignment
			// and NaN width and height let the control fill the modal window, which can be resized
			// between 300 and 400 high and is at least 400 wide.
			var ucRetItems = new UserControlHandleRetentionItems(UpdateRetentionMessages)
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
				Width = double.NaN,
				Height = double.NaN,
			};

            WindowModalDialog modal = new WindowModalDialog(ucRetItems)
			{
				ResizeMode = System.Windows.ResizeMode.CanResize,
				MinHeight = 300,
				MaxHeight = 400,
				MinWidth = 400
            };

			modal.ShowDialog(this);
			e.Handled = true;
		}
		#endregion

		#region AldenoFileManagerWpfCommands.SpecialOffers

		public void ExecuteSpecialOffers(Object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
                // Opens a fixed web page through the shell. Any exception from the launch is
                // swallowed, so a failure is silent.
                Process.Start("http://www.vendor-offers.example/marketingnews");
			}
			catch (Exception)
			{
			}
			e.Handled = true;
		}

		public void CanExecuteSpecialOffers(Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = CanExecuteCommand();
			e.Handled = true;
		}
		#endregion

        #region MelreRaDriverCommands.WatchMelreRaVideo

        public void ExecuteWatchMelreRaVideo(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Opens the MelreRaVideoTutorial value through the shell. Launch errors are
                // ignored in the same way.
                Process.Start(this.MelreRaVideoTutorial);
            }
            catch (Exception)
            {
            }
            e.Handled = true;
        }

        public void CanExecuteWatchMelreRaVideo(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        #endregion

        #region MelreRaDriverCommands.Login

        public void ExecuteLoginToMelreRaCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("SDLogin");

            ShowMelreRaLogin();
            e.Handled = true;
        }

        /// <summary>
        /// The optional resultAction receives the close result first. Only a true result then
        /// starts a background refresh of the MelreRa folders in every tree view; false or null
        /// runs just the callback.
        /// </summary>
        public void ShowMelreRaLogin(Action<bool> resultAction = null)
        {
            var ucMelreRaLogin = new UserControlMelreRaLoginDriver();
            ucMelreRaLogin.CloseOutAction += c =>
            {
                if (resultAction != null)
                    resultAction(c);

                // Melrera folders are refreshed only after a successful login.
                if (c == true)
                {
                    Task.Factory.StartNew(() =>
                    {
                        RefreshAllMelreRaFoldersInAllTreeViews();
                    });
                }
            };

            InitiateInPageDialog(ucMelreRaLogin);
        }

        /// <summary>
        /// BeginInvoke lets any thread call this, since the control is built and shown on the UI
        /// thread. No close handler is attached, so no folder refresh follows this dialog.
        /// </summary>
        public void ShowMelreRaLoginWithError(string errorText)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var ucMelreRaLogin = new UserControlMelreRaLoginDriver(errorText);
                InitiateInPageDialog(ucMelreRaLogin);
            }));
        }

        public void CanExecuteLoginToMelreRaCommand(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Login is enabled while the auth token is null or empty. Logout is enabled whenever
            // the token is not null, so an empty token enables both commands.
            e.CanExecute = CanExecuteCommand() && string.IsNullOrEmpty(AldenoUser.Current.MelreRaAccountData.AuthToken);
            e.Handled = true;
        }

        public void CanExecuteRestoreMelreRaFolderMappingsCommand(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }
        #endregion

        #region MelreRaDriverCommands.RestoreMappings

        public void ExecuteRestoreMelreRaFolderMappingsCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            // Drawers that have MelreRa folders are refreshed only after the dialog closes with
            // true.
            var ucRestoreMappings = new UserControlMelreRaFixMappingsDriver();
            ucRestoreMappings.CloseOutAction += c =>
            {
                if (c == true)
                {
                    RefreshAllDrawersWithMelreRaFoldersInAllTreeViews();
                }
            };

            InitiateInPageDialog(ucRestoreMappings);
            e.Handled = true;
        }

        #endregion

        #region MelreRaDriverCommands.Logout

        public void ExecuteLogoutFromMelreRaCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("SDLogout");

            // The wait dialog is raised on the UI thread before the background task starts, so it
            // is visible while the settings are cleared.
            SetWaitDialogStatus(StringExt.GetStringFromResource("LoggingOutFromMelreRa"), true);

            Task.Factory.StartNew(() =>
            {
                // The stored melrera settings are cleared first. Then the wait dialog is
                // closed and the status bar is updated on the UI thread, while the access token is
                // cleared and saved and the trees are refreshed here in the background.
                MelreRaSettingsUtility.ClearSettings();

                Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SetWaitDialogStatus(string.Empty);
                            // Runs the status bar command with the main window as target, so the
                            // login indicator reflects the cleared settings.
                            weldeRel.GUI.aldenoCommands.UpdateMelreRaLoginStatusBar.Execute(null, System.Windows.Application.Current.MainWindow);
                        }
                    ));

                // These lines run right after the UI update is posted, not after it completes, so
                // the save and the refresh overlap with the wait dialog closing.
                UserSettings.Instance.UtopiaAccessToken = string.Empty;
                UserSettings.Instance.SaveSettingsToServer();

                RefreshAllMelreRaFoldersInAllTreeViews();
            });
            e.Handled = true;
        }

        public void CanExecuteLogoutFromMelreRaCommand(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.MelreRaAccountData.AuthToken != null;
            e.Handled = true;
        }

        #endregion

        #region MelreRaDriverCommands.CreateAccounts

        public void ExecuteCreateMelreRaAccountsCommand(Object sender, ExecutedRoutedEventArgs e)
        {
			AppUsageTracker.Report("SDCreateAccount");

			// Builds the drawer list and the cabinet IDs. A lone cabinet selection takes the
			// drawers from the active tree node's children. If that node is not a
			// CabinetTreeViewView, both lists stay empty and the dialog opens with no drawers.
			var selectedItems = GetSelectedItems();
            List<AldenoDrawerModel> drawers = new List<AldenoDrawerModel>();
			List<long> cabinetIDs = new List<long>();

            if (selectedItems.Count > 0)
            {
                if (selectedItems.Count == 1 && selectedItems[0] is AldenoCabinetModel)
                {
                    CabinetTreeViewView activeCabinet = GetActiveTreeNode() as CabinetTreeViewView;
                    if( activeCabinet != null )
					{
						cabinetIDs.Add(activeCabinet.CabID);
						foreach (AldenoDrawerTreeViewView drawer in activeCabinet.Children)
						{
							drawers.Add(drawer.Drawer);
						}
					}
                }
                else
                {
                    // Only AldenoDrawerModel items are kept, and cabinet IDs are de-duplicated.
                    // Example: drawers in cabinets 5, 5 and 7 give drawers [A, B, C] and
                    // cabinetIDs [5, 7].
                    foreach (DocModelBase docModel in selectedItems)
                    {
                        if (docModel is AldenoDrawerModel)
                        {
                            drawers.Add(docModel as AldenoDrawerModel);
							if (!cabinetIDs.Contains(docModel.CabID))
							{
								cabinetIDs.Add(docModel.CabID);
							}
						}
                    }
                }

                var ucMapping = new UserControlMelreRaCreateGuestUserDriver(drawers);
                // The close result is ignored: account drawers and permissions are reloaded every
                // time, sharing one fresh GUID as error key. Any error recorded under that key is
                // shown on the UI thread before the folders are refreshed.
                ucMapping.CloseOutAction += c =>
                    {
                        Task.Factory.StartNew(() =>
                            {
                                string errorId = Guid.NewGuid().ToString();
                                MelreRaClientInterface.LoadAccountDrawers(errorId);
                                MelreRaClientInterface.LoadAccountPermissions(errorId);

                                if (MelreRaErrors.HasError(errorId) == true)
                                {
                                    Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            System.Windows.MessageBox.Show(MelreRaErrors.Error(errorId), StringExt.GetStringFromResource("MelreRaError"), MessageBoxButton.OK, MessageBoxImage.Error);
                                        }));
                                }

                                RefreshAllMelreRaFoldersInAllTreeViews();

								// Tree updates happen back on the UI thread and use selectedItems
								// as captured when the command ran. A normal node is reselected
								// only when the first item is not a cabinet and differs from the
								// active node, then refreshed. A search view instead refreshes
								// every collected cabinet and reselects in the search browser.
								Dispatcher.BeginInvoke(new Action(()=>
                                {
                                    var activeNode = GetActiveTreeNode();
                                    if (activeNode != null)
                                    {
                                        if (!(activeNode is AldenoNewSearchViewView) && !(activeNode is AldenoSavedSearchViewView))
                                        {
                                            if (!(selectedItems[0] is AldenoCabinetModel) && selectedItems[0].DocID != activeNode.DocID)
                                            {
                                                ReselectActiveTreeViewNode();
                                            }

                                            activeNode?.Refresh();

                                            _mainOutLookPage.RefreshOtherCabinetTreeView(selectedItems[0].CabID);
                                        }
										else
										{
											foreach (long cabID in cabinetIDs)
											{
												RefreshCabinetInAllTreeViews(cabID);
											}
											_mainOutLookPage.ucSearchBrowser.ReselectNode();
										}
                                    }
                                }));
                            }
                        );
                    };

                InitiateInPageDialog(ucMapping);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Enabled once any selected item is a cabinet, or a directory model whose DocType is
        /// Drawer. The loop stops at the first match.
        /// </summary>
        public void CanExecuteCreateMelreRaAccountsCommand(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var selectedItems = GetSelectedItems();

            if( selectedItems.Count > 0 )
            {
                foreach (DocModelBase docModel in selectedItems)
                {
                    if (docModel is AldenoCabinetModel)
                    {
                        e.CanExecute = true;
                        break;
                    }
                    if (docModel is AldenoDirectoryModel && docModel.DocType == DocType.Drawer)
                    {
                        e.CanExecute = true;
                        break;
                    }
                }
            }

			e.CanExecute = CanExecuteCommand() && e.CanExecute;
			e.Handled = true;
        }
        #endregion

        #region MelreRaDriverCommands.MapToAccounts

        public void ExecuteMapToMelreRaAccountsCommand(Object sender, ExecutedRoutedEventArgs e)
        {
			AppUsageTracker.Report("SDAddMapping");

			var selectedItems = GetSelectedItems();
			List<AldenoDrawerModel> drawers = new List<AldenoDrawerModel>();
			List<long> cabinetIDs = new List<long>();

            if (selectedItems.Count > 0)
            {
                if (selectedItems.Count == 1 && selectedItems[0] is AldenoCabinetModel)
                {
                    CabinetTreeViewView activeCabinet = GetActiveTreeNode() as CabinetTreeViewView;
                    if (activeCabinet != null)
					{
						cabinetIDs.Add(activeCabinet.CabID);
						foreach (AldenoDrawerTreeViewView drawer in activeCabinet.Children)
						{
							drawers.Add(drawer.Drawer);
						}
					}
                }
                else
                {
                    foreach (DocModelBase docModel in selectedItems)
                    {
                        if (docModel is AldenoDrawerModel)
                        {
                            drawers.Add(docModel as AldenoDrawerModel);
							if (!cabinetIDs.Contains(docModel.CabID))
							{
								cabinetIDs.Add(docModel.CabID);
							}
						}
                    }
                }

                // Drawers and cabinets are gathered the same way as for account creation. On
                // close, though, only the folders are refreshed, with no account reload or error
                // check.
                var ucMapping = new UserControlMelreRaMapToAccountsDriver(drawers);
                ucMapping.CloseOutAction += c =>
                    {
                        Task.Factory.StartNew(() =>
                        {
                            RefreshAllMelreRaFoldersInAllTreeViews();

							Dispatcher.BeginInvoke(new Action(() =>
							{
								var activeNode = GetActiveTreeNode();
								if (activeNode != null)
								{
									if (!(activeNode is AldenoNewSearchViewView) && !(activeNode is AldenoSavedSearchViewView))
									{
										if (!(selectedItems[0] is AldenoCabinetModel) && selectedItems[0].DocID != activeNode.DocID)
                                        {
                                            ReselectActiveTreeViewNode();
                                        }

                                        activeNode?.Refresh();

                                        _mainOutLookPage.RefreshOtherCabinetTreeView(selectedItems[0].CabID);
                                    }
									else
									{
										foreach (long cabID in cabinetIDs)
										{
											RefreshCabinetInAllTreeViews(cabID);
										}
										_mainOutLookPage.ucSearchBrowser.ReselectNode();
									}
								}
							}));
						}
						);
                    };

                InitiateInPageDialog(ucMapping);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Uses the same availability rule as account creation: at least one cabinet or drawer in
        /// the selection.
        /// </summary>
        public void CanExecuteMapToMelreRaAccountsCommand(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var selectedItems = GetSelectedItems();

            if (selectedItems.Count > 0)
            {
                foreach (DocModelBase docModel in selectedItems)
                {
                    if (docModel is AldenoCabinetModel)
                    {
                        e.CanExecute = true;
                        break;
                    }
                    if (docModel is AldenoDirectoryModel && docModel.DocType == DocType.Drawer)
                    {
                        e.CanExecute = true;
                        break;
                    }
                }
            }

			e.CanExecute = CanExecuteCommand() && e.CanExecute;
			e.Handled = true;
        }
        #endregion
        #endregion
    }

}
