/*
 * Handles the main ribbon window's routed commands for storing files, launching tools, importing
 * and exporting, managing queues, updating status text and handling server errors. Most Execute
 * handlers report usage, build a user control, and show it either in the page through
 * InitiateInPageDialog or in a modal WindowModalDialog owned by this window. Each paired
 * CanExecute handler starts from the shared CanExecuteCommand gate and adds user permission or
 * server licence flags. The two import handlers keep the affected cabinet IDs when their control
 * closes out, then refresh those cabinets when the control unloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Linq;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using selnoTo.Windows;
using selnoTo.WCF;
using melvaLia;
using melvaLia.GUI.Client;
using weldeRel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Legacy;
using weldeRel.Install;
using weldeRel.Settings;
using melvaLia.GUI.Client.UserControls;
using Microsoft.Win32;
using Application = System.Windows.Application;
using MenuItem = Infragistics.Windows.Ribbon.MenuItem;
using MessageBox = System.Windows.MessageBox;

namespace selnoTo
{
    /// <summary>
    /// Interaction logic for winMainWindow.xaml
    /// </summary>
    public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
    {
        private static List<WindowStoreDialog> _storeWindows = new List<WindowStoreDialog>();

        /// <summary>
        /// With an AldenoApiCommand parameter, opens the store dialog for that command's file and
        /// destination folder and loads its profile if one was supplied. A missing file ends the
        /// command silently, already marked handled. Without a command, an empty store dialog
        /// opens. In both cases the dialog is shown only when none of its files is locked.
        /// </summary>
        private void ExecuteStoreFileWithProfileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("store", "");
            AldenoApiCommand command = e.Parameter as AldenoApiCommand;
            AldenoProfile profile = command?.Item as AldenoProfile;

            WindowStoreDialog storeWindow = null;
            if (command != null)
            {
                // The keys "file" and "destiationFolderPath" are looked up exactly as spelled, so
                // any sender must use the same strings.
                string file = command.Parameters["file"];
                if (File.Exists(file))
                {
                    storeWindow = new WindowStoreDialog(file) { SelectedFolderPath = command.Parameters["destiationFolderPath"] };
                }
                else
                {
                    e.Handled = true;
                    return;
                }

                // The profile is null when command.Item is not an AldenoProfile, and then the
                // dialog keeps its own defaults.
                if (profile != null)
                {
                    storeWindow.LoadProfile(profile);
                }
            }
            else
            {
                storeWindow = new WindowStoreDialog();
            }

            // The loop stops at the first locked file. For example, if three files are listed and
            // the second is locked, no dialog opens and the locked-files message is shown instead.
            var okToStore = true;
            foreach (string f in storeWindow.ucStoreDialog.Files)
            {
                if (f.IsFileLocked())
                {
                    okToStore = false;
                    break;
                }
            }

            if (okToStore)
            { ShowStoreDialog(storeWindow); }
            else
            {
                MessageBox.Show(StringExt.GetStringFromResource("ErrorFilesAreLocked"), StringExt.GetStringFromResource("ErrorFileAreLockedTitle"));
            }

            e.Handled = true;
        }


        public void CanExecuteStoreFileWithProfileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand(true);
            e.Handled = true;
        }

        private void ExecuteOpenScannerCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("scan", "");
            // Starts the scanner on a background task, so launching the process does not hold up
            // the UI thread. The command is marked handled before the process has started, and any
            // exception from Process.Start stays inside the task.
            Task.Factory.StartNew(() =>
            {
                //Start the Scanner client
                string exeLocation = AldenoInstalls.Instance.Scanner.InstallDir;
                exeLocation = Path.Combine(exeLocation, "eFileScanner.exe");
                var scannerProc = new Process();
                scannerProc.StartInfo.FileName = exeLocation;
                // With UseShellExecute set to true, the executable is launched through the Windows
                // shell from the scanner's install directory.
                scannerProc.StartInfo.UseShellExecute = true;
                scannerProc.Start();
            });
            e.Handled = true;
        }

        public void CanExecuteOpenScannerCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The scanner command is enabled only when the scanner component is reported as
            // installed.
            e.CanExecute = CanExecuteCommand() && AldenoInstalls.Instance.Scanner.Installed;
            e.Handled = true;
        }

        private void ExecuteOpenFeaturesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("userFeatures", "");
            UCInstallFeatures uc = new UCInstallFeatures();

            InitiateInPageDialog(uc);

            e.Handled = true;
        }

        public void CanExecuteOpenFeaturesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (CanExecuteCommand());
            e.Handled = true;
        }

        private void ExecuteShowUtilities(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void ExecuteExportToCsv(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("CSVExport", "");
            UserControlExporProfileToCsv uc = new UserControlExporProfileToCsv();
            InitiateInPageDialog(uc);
            e.Handled = true;
        }

        public void CanExecuteExportToCsvCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both export commands call CanExecuteCommand(false, true), while the imports use the
            // default arguments. Every import and export command also needs the
            // CanAdminImportExport permission.
            e.CanExecute = (CanExecuteCommand(false, true) && AldenoUser.Current.EffectivePermissions.CanAdminImportExport);
            e.Handled = true;
        }

        private void ExecuteExportToWindows(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("ExportToWindows", "");
            UserControlExportToWindows uc = new UserControlExportToWindows();
            InitiateInPageDialog(uc);
            e.Handled = true;
        }

        public void CanExecuteExportToWindowsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (CanExecuteCommand(false, true) && AldenoUser.Current.EffectivePermissions.CanAdminImportExport);
            e.Handled = true;
        }

        private void ExecuteImportFromWindows(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("ImportToWindows", "");
            // The list starts empty. If the control unloads without raising CloseOutAction,
            // nothing is refreshed. Both lambdas capture this same local variable, so the list
            // assigned in CloseOutAction is the one read by Unloaded. That only works when
            // CloseOutAction fires before Unloaded.
            List<long> cabinetIDs = new List<long>();
            var ucImportFromWindows = new UserControlImportFromWindows();
            ucImportFromWindows.CloseOutAction += (c) =>
            {
                cabinetIDs = ucImportFromWindows.CabinetIDs;
            };
            ucImportFromWindows.Unloaded += (c, d) =>
            {
                // Refreshes each cabinet in the main tree whose ID was touched by the import, both
                // in its model and in every tree view. Cabinets that were not imported into are
                // left alone.
                foreach (var cabinetModel in _mainOutLookPage.GetCabinetsInTreeView())
                {
                    if (cabinetIDs.Contains(cabinetModel.Cabinet.CabinetID))
                    {
                        cabinetModel?.Refresh();
                        RefreshCabinetInAllTreeViews(cabinetModel.Cabinet.CabinetID);
                    }
                }
            };

            InitiateInPageDialog(ucImportFromWindows);
            e.Handled = true;
        }

        public void CanExecuteImportFromWindowsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminImportExport);
            e.Handled = true;
        }

        private void ExecuteImportFromCSV(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("CSVImport", "");
            // Uses the same capture-then-refresh pattern as the Windows import, with the cabinet
            // IDs taken from the CSV import control.
            List<long> cabinetIDs = new List<long>();
            var ucImportFromCsv = new UserControlImportFromCSV();
            ucImportFromCsv.CloseOutAction += (c) =>
            {
                cabinetIDs = ucImportFromCsv.CabinetIDs;
            };
            ucImportFromCsv.Unloaded += (c, d) =>
            {
                foreach (var cabinetModel in _mainOutLookPage.GetCabinetsInTreeView())
                {
                    if (cabinetIDs.Contains(cabinetModel.Cabinet.CabinetID))
                    {
                        cabinetModel?.Refresh();
                        RefreshCabinetInAllTreeViews(cabinetModel.Cabinet.CabinetID);
                    }
                }
            };

            InitiateInPageDialog(ucImportFromCsv);
            e.Handled = true;
        }

        public void CanExecuteImportFromCSVCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminImportExport);
            e.Handled = true;
        }
        
        private void ExecuteOcrQueue(object sender, ExecutedRoutedEventArgs e)
        {
            var ucListOcrQueue = new UserControlListOcrQueue();
            InitiateInPageDialog(ucListOcrQueue);
            e.Handled = true;
        }

        public void CanExecuteOcrQueue(object sender, CanExecuteRoutedEventArgs e)
        {
            // The OCR queue needs at least one of the six OCR licence flags. If all six are false,
            // the handler returns with CanExecute still at its default of false, so the command
            // stays disabled whatever the user's permissions.
            if (!ServerSettings.Instance.KeyEnabledOCR120K && !ServerSettings.Instance.KeyEnabledOCR300K && !ServerSettings.Instance.KeyEnabledOCR600K && !ServerSettings.Instance.KeyEnabledOCR12M && !ServerSettings.Instance.KeyEnabledOCR18M && !ServerSettings.Instance.KeyEnabledOCR24M)
            {
                e.Handled = true;
                return;
            }
            // With at least one OCR flag set, the user also needs the CanAdminFtsOcr permission,
            // which the FTS queue command checks as well.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminFtsOcr;
            e.Handled = true;
        }
        
        private void ExecuteFtsQueue(object sender, ExecutedRoutedEventArgs e)
        {
            var uc = new UserControlListFtsQueue();
            InitiateInPageDialog(uc);
            e.Handled = true;
        }

        public void CanExecuteFtsQueue(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminFtsOcr;
            e.Handled = true;
        }

        private void ExecuteStoreItems(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a StoreItemsArgs parameter starts a store. Its items go to ProcessItemsToStore
            // under the given target parent, and any other parameter is ignored.
            var storeItemsArgs = e.Parameter as StoreItemsArgs;
            if (storeItemsArgs != null)
            {
                ProcessItemsToStore(storeItemsArgs.Items, storeItemsArgs.TargetParent);
            }
        }

        private static List<winMainWindow> _childWindows = new List<winMainWindow>();

        private void ExecuteOpenNewWindow(object sender, ExecutedRoutedEventArgs e)
        {
            // Always goes through the application's main window, so a command raised in a child
            // window still opens the new window from the main one. If the main window is not a
            // winMainWindow, nothing opens.
            var mainWindow = Application.Current.MainWindow as winMainWindow;
            mainWindow?.OpenNewWindow(false);
            e.Handled = true;
        }

        public void CanExecuteOpenNewWindowCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        internal partial class NativeMethodsApi
        {
            /// <summary>
            /// Holds the owning main window passed in at construction. The field is readonly, so
            /// the link cannot change for the object's lifetime.
            /// </summary>
            private readonly winMainWindow _mainWindow;

            public NativeMethodsApi(winMainWindow mainWindow)
            {
                _mainWindow = mainWindow;
            }
        }


        /// <summary>
        /// Shows a server error in a message box owned by this window. For UnknownApiRequest, the
        /// user is logged out first when logout is allowed. When logout is not allowed, the handler
        /// returns at once, with no message and without marking the event handled.
        /// </summary>
        public void ExecuteHandleServerError(object sender, ExecutedRoutedEventArgs e)
        {
            AldenoServerError serverError = e.Parameter as AldenoServerError;

            if (serverError.Error == AldenoServerError.ErrorCode.UnknownApiRequest)
            {
                if (aldenoCommands.LogOutAlowed)
                {
                    LogoutUser(true, false);
                }
                else
                {
                    return;
                }
            }

            // ErrorMessageTextCodes is indexed by the error's numeric enum value, so the array
            // order must match the enum values. If the resource text is blank, the enum name is
            // shown instead.
            string message = StringExt.GetStringFromResource(AldenoServerError.ErrorMessageTextCodes[(int)serverError.Error]);
            if (String.IsNullOrWhiteSpace(message))
            {
                message = serverError.Error.ToString();
            }
            MessageBox.Show(this, message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            e.Handled = true;
        }

        private void ExecuteAbout(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("about", "");
            var dialog = new WindowModalDialog(new UserControlAbout());
            dialog.ShowDialog(this);
            e.Handled = true;
        }

        private void ExecuteUpdateItemsCount(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a boxed int, or the cast throws. A count of exactly 1 uses the
            // singular resource. Every other count, including 0, uses the plural one, with the
            // count placed in the format string.
            int itemCount = (int)e.Parameter;
            string message;
            if (itemCount == 1)
                message = StringExt.GetStringFromResource("StatusBarItemsCountSingle");
            else
                message = StringExt.GetStringFromResource("StatusBarItemsCount");
            txtItemsCount.Text = string.Format(message, itemCount);
            // The limit icon shows only when the count equals the server's return limit. For
            // example, with a limit of 500, a count of 500 shows it and a count of 499 hides it.
            imgItemsLimitReached.Visibility = (itemCount == ServerSettings.Instance.ItemsReturnedFromServerLimit) ? Visibility.Visible : Visibility.Collapsed;
            e.Handled = true;
        }

        private void ExecuteUpdateSystemMessageCount(object sender, ExecutedRoutedEventArgs e)
        {
            // Follows the same singular and plural choice as the item count, written to the system
            // messages button instead of the status text.
            int itemCount = (int)e.Parameter;
            string message;
            if (itemCount == 1)
                message = StringExt.GetStringFromResource("StatusBarSystemMessageCountSingle");
            else
                message = StringExt.GetStringFromResource("StatusBarSystemMessageCount");
            btnSystemMessages.Content = string.Format(message, itemCount);
            e.Handled = true;
        }


        private void ExecuteTerminateUserSessionsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var uc = new UserControlUserSessions();
            InitiateInPageDialog(uc);
            e.Handled = true;
        }

        public void CanExecuteTerminateUserSessionsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only for users with CanAdminUsers who also pass the shared command gate.
            e.CanExecute = AldenoUser.Current.EffectivePermissions.CanAdminUsers && CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteExpandAllCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Expands only when the active tree node is an AldenoDirectoryTreeViewView. Any other
            // node type, or no active node, leaves the tree as it is.
            AldenoDirectoryTreeViewView _activeTreeNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;
            if (_activeTreeNode != null)
                _activeTreeNode.ExpandAllChildren(true);
            e.Handled = true;
        }

        public void CanExecuteExpandAllCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // For any tree other than melrera, the command is enabled only when the shared gate
            // passes and the active node is a directory tree view.
            AldenoDirectoryTreeViewView _activeTreeNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;

            // For a melrera tree, CanExecute keeps its default of false, so expand-all is
            // disabled there.
            if (!(_activeTreeNode is AldenoMelreRaFolderTreeViewView))
                e.CanExecute = (CanExecuteCommand() && _activeTreeNode != null);
            e.Handled = true;
        }

        public void ExecuteCollapseAllCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AldenoDirectoryTreeViewView _activeTreeNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;
            if (_activeTreeNode != null)
                _activeTreeNode.CollapseAllChildren(true);
            e.Handled = true;
        }

        public void CanExecuteCollapseAllCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Applies the same rule as expand-all, so the expand and collapse buttons are always
            // enabled or disabled together.
            AldenoDirectoryTreeViewView _activeTreeNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;

            // For a melrera tree, CanExecute keeps its default of false, so collapse-all is
            // disabled there.
            if (!(_activeTreeNode is AldenoMelreRaFolderTreeViewView))
                e.CanExecute = (CanExecuteCommand() && _activeTreeNode != null);
            e.Handled = true;
        }

        public void CanExecuteCloseCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Whether the window can close depends only on aldenoCommands.CloseAlowed, not on the
            // shared command gate.
            e.CanExecute = aldenoCommands.CloseAlowed;
            e.Handled = true;
        }

        public void ExecuteCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes the application's main window, not necessarily the window where the command
            // was raised.
            Application.Current.MainWindow.Close();
            e.Handled = true;
        }

        private void ExecuteNavigateToDoc(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a boxed long starts navigation. A boxed int does not match "is long", so it is
            // ignored.
            if (e.Parameter is long)
                NavigateToDoc((long)e.Parameter);
            e.Handled = true;
        }

        /// <summary>
        /// Shared CanExecute handler for commands that need nothing beyond the common gate.
        /// </summary>
        public void CanExecuteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteShowMessage(string message, bool isShareFile = false)
        {
            // Runs through Dispatcher.Invoke, so this method can be called from a background
            // thread. The caller waits until the message control has been handed to
            // InitiateInPageDialog on the UI thread.
            Dispatcher.Invoke(new Action(() =>
            {
                var ucMessage = new UserControlMessageWindow(message, isShareFile) { CurentWindow = Application.Current.MainWindow };
                InitiateInPageDialog(ucMessage);
            }));
        }
        private void ExecuteWatchedFileImportsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var watchedImports = new UserControlListWatchedImports();
            // Opens as a resizable, manually sized dialog, 50 pixels wider and taller than the
            // control's minimum size. For example, a 600 by 400 minimum opens at 650 by 450 and
            // cannot be shrunk below 600 by 400.
            var dialog = new WindowModalDialog(watchedImports)
            {
                ResizeMode = ResizeMode.CanResize,
                MinWidth = watchedImports.MinWidth,
                MinHeight = watchedImports.MinHeight,
                SizeToContent = SizeToContent.Manual,
                Width = watchedImports.MinWidth + 50,
                Height = watchedImports.MinHeight + 50
            };
            dialog.ShowDialog(this);
            e.Handled = true;
        }

        public void CanExecuteWatchedFileImportsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Watched file imports need the CanAdminServer permission.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminServer;

            e.Handled = true;
        }

        private void ExecuteManageRecognitionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new WindowModalDialog(new UserControlListRecognitions());
            dialog.ShowDialog(this);
            e.Handled = true;
        }

        public void CanExecuteManageRecognitionCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Recognition management needs the zonal OCR licence flag as well as the
            // CanAdminServer permission.
            e.CanExecute = CanExecuteCommand() && ServerSettings.Instance.KeyEnabledZonalOCR &&
                            AldenoUser.Current.EffectivePermissions.CanAdminServer;
            e.Handled = true;
        }
        private void ExecuteShowFishbowlIntegration(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the Fishbowl control only for an active item that implements IProfileEditable,
            // passing both its profile interface and its DocID. If no active item qualifies, the
            // command does nothing.
            var activeItem = GetActiveItem();
            if ((activeItem != null) && (activeItem is IProfileEditable))
            {
                var fishbowl = new UserControlFishbowl(activeItem as IProfileEditable, activeItem.DocID);
                InitiateInPageDialog(fishbowl);
            }
            e.Handled = true;
        }

        private void CanExecuteShowFishbowlLogin(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same CanExecuteCommand(true) gate as the store-with-profile command.
            e.CanExecute = CanExecuteCommand(true);
            e.Handled = true;
        }
    }
}
