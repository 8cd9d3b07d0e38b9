/*
 * Serves the main window's routed commands for the workflow browser, for search and for jumping to
 * documents in the outlook bar. The workflow commands put a UserControlNewWorkflows page at a
 * chosen route into the ribbon content area. They minimise the ribbon while it shows and restore
 * the saved state through _previousRibbonMinimizedState when the page unloads. Search commands
 * build or reuse an AldenoSearchModel and query the server on a background thread held in
 * threadSearch, then pass results back to the UI through the Dispatcher. CancelSearch aborts that
 * thread and rolls back the model kept in currentSearch. Navigation asks the server for a
 * document's logical path and selects that node under the cabinet area key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using selnoTo.Pages;
using selnoTo.WCF;
using weldeRel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using melvaLia.GUI;
using melvaLia.GUI.Client;
using melvaLia.GUI.Client.UserControls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using Window = System.Windows.Window;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using FormsApplication = System.Windows.Forms.Application;
using System.IO.Compression;
using System.Windows.Media.TextFormatting;
using selnoTo.WorkflowIntegration;

namespace selnoTo
{
    public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
    {
        /// <summary>
        /// Opens the workflow browser at its main route and keeps the page in newWorkflowsPage,
        /// which HideNewWorkflows later clears.
        /// </summary>
        public void ShowNewWorkflows(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.newWorkflowsPage = new UserControlNewWorkflows(new WorkflowBrowserInteraction(this), "/#/workflows/main");
            // Runs when the page leaves the content area, so the ribbon gets back the state the
            // user had and the close-workflow button is hidden again.
            this.newWorkflowsPage.Unloaded += (a, b) =>
            {
                this.ribbonMenu.IsMinimized = _previousRibbonMinimizedState;
                this.AttemptToHideCloseWorkflowButton();
            };
            // This must run before the next line; once IsMinimized is set to true, the user's own
            // state could no longer be read.
            this._previousRibbonMinimizedState = this.ribbonMenu.IsMinimized;
            this.ribbonMenu.IsMinimized = true;
            this.ribbonMenu.SelectedTab = this.ribbonMenu.Tabs[0];
            this.ribbonMenuBarContentArea.Navigate(this.newWorkflowsPage);
            // Starts on a thread-pool task without being awaited, so the navigation above goes on
            // at once.
            Task.Factory.StartNew(this.AttemptToShowCloseWorkflowButton);
        }

        /// <summary>
        /// Disabled while the workflow page is already the content, so a second copy cannot be
        /// stacked over the first.
        /// </summary>
        public void CanShowNewWorkflows(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteNewWorkflowsCommand() && !this.IsNewWorkflowsPageLoaded();
            e.Handled = true;
        }

        public void CanGoToAutomatedWorkflowInstance(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteNewWorkflowsCommand();
            e.Handled = true;
        }

        /// <summary>
        /// Handles only a boxed long greater than zero; any other parameter returns early with
        /// Handled left false. For parameter 42L the route becomes "/#/workflows/Instance/42".
        /// </summary>
        public void GoToAutomatedWorkflowInstance(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is long == false)
                return;

            long workflowInstanceID = (long) e.Parameter;

            if (workflowInstanceID <= 0)
                return;

            string workflowPathInstance = string.Format("/#/workflows/Instance/{0}", workflowInstanceID);

            // An open workflow page is reloaded at the new route instead of a second page being
            // created.
            if (this.IsNewWorkflowsPageLoaded())
            {
                var newWorkflowsPage = ((UserControlNewWorkflows) this.ribbonMenuBarContentArea.Content);
                newWorkflowsPage.Reload(workflowPathInstance);
            }
            else
            {
                this.ShowWorkflowsBrowser(workflowPathInstance);
            }

            e.Handled = true;
        }

        public void StartAutomatedWorkflowFromList(object sender, RoutedEventArgs e)
        {
            this.ShowWorkflowsBrowser("/#/start");
            e.Handled = true;
        }

        public void CanStartAutomatedWorkflowFromList(object sender, CanExecuteRoutedEventArgs e)
        {
            // Requires a selection that IsSelectedDocsCorrect accepts, as well as workflow
            // availability.
            e.CanExecute = this.CanExecuteNewWorkflowsCommand() && this.IsSelectedDocsCorrect();
            e.Handled = true;
        }

        public void SelectAutomaticWorkflow(object sender, RoutedEventArgs e)
        {
            this.ShowWorkflowsBrowser("/#/selectAutomaticWorkflow");
            e.Handled = true;
        }

        public void CanSelectAutomaticWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteNewWorkflowsCommand() && this.CreateWorkflowAutomaticStartConfigurationEnabled();
            e.Handled = true;
        }

        /// <summary>
        /// Drops the page reference, refreshes the cabinets and returns to the main page; the
        /// page's Unloaded handler then restores the ribbon.
        /// </summary>
        public void HideNewWorkflows()
        {
            this.newWorkflowsPage = null;
            this.RefreshCabinetList();
            this.GoToMainOutLookPage();
        }

        private bool IsNewWorkflowsPageLoaded()
        {
            return this.ribbonMenuBarContentArea.Content is UserControlNewWorkflows;
        }

        /// <summary>
        /// True only for exactly one selected item whose document is a drawer or a directory; no
        /// selection, several items or a null document give false.
        /// </summary>
        private bool CreateWorkflowAutomaticStartConfigurationEnabled()
        {
            if (this.SelectedItems == null || this.SelectedItems.Count != 1 ||
                this.SelectedItems[0].GetDoc() == null)
            {
                return false;
            }

            var doc = this.SelectedItems[0].GetDoc();
            return doc.DocType == DocType.Drawer || doc.DocType == DocType.Directory;
        }

        private bool CanExecuteNewWorkflowsCommand()
        {
            // Workflows must be enabled in the server settings for the current user and the
            // general command check must pass.
            return weldeRel.Settings.ServerSettings.Instance.AutomatedWorkflowAvailable(AldenoUser.Current.UserID) && this.CanExecuteCommand();
        }

        /// <summary>
        /// A single item may be a file, drawer or directory, but several items must all be files.
        /// For example, two files give true, while a file plus a directory give false. An empty
        /// selection, or any item with a null document, gives false.
        /// </summary>
        private bool IsSelectedDocsCorrect()
        {
            if (this.SelectedItems == null || this.SelectedItems.Count == 0 ||
                this.SelectedItems.Any(x => x.GetDoc() == null))
            {
                return false;
            }

            if (this.SelectedItems.Count == 1)
            {
                var item = this.SelectedItems[0].GetDoc();
                return item.DocType == DocType.File ||
                       item.DocType == DocType.Drawer ||
                       item.DocType == DocType.Directory;
            }
            else
            {
                return this.SelectedItems.All(item => item.GetDoc().DocType == DocType.File);
            }
        }

        /// <summary>
        /// Same sequence as ShowNewWorkflows but for any route; the page is kept only in a local,
        /// not in the newWorkflowsPage field.
        /// </summary>
        private void ShowWorkflowsBrowser(string url)
        {
            var newWorkflowsPage = new UserControlNewWorkflows(new WorkflowBrowserInteraction(this), url);
            newWorkflowsPage.Unloaded += (a, b) =>
            {
                this.ribbonMenu.IsMinimized = _previousRibbonMinimizedState;
                this.AttemptToHideCloseWorkflowButton();
            };
            this._previousRibbonMinimizedState = this.ribbonMenu.IsMinimized;
            this.ribbonMenu.IsMinimized = true;
            this.ribbonMenu.SelectedTab = this.ribbonMenu.Tabs[0];
            this.ribbonMenuBarContentArea.Navigate(newWorkflowsPage);
            Task.Factory.StartNew(this.AttemptToShowCloseWorkflowButton);
        }

        /// <summary>
        /// Keeps at most one help window: while winAdvancedSearchHelp is set, a repeat call does
        /// nothing but mark the event handled.
        /// </summary>
        private void ExecuteShowAdvancedSearchHelp(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.winAdvancedSearchHelp == null)
            {
                this.winAdvancedSearchHelp = new Window
                {
                    ResizeMode = ResizeMode.CanResizeWithGrip,
                    Title = "SearchHelpTitle".GetStringFromResource(),
                    Icon = this.Icon,
                    MinWidth = 316.00,
                    Width = 1000.0,
                    MinHeight = 343.00,
                    Height = 700.00,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                // Resets the field on close so the next call builds a new window.
                this.winAdvancedSearchHelp.Closed += winAdvancedSearchHelp_Closed;

                var page = new UserControlAdvancedSearchHelp();
                // Closing here raises Closed, which clears winAdvancedSearchHelp.
                page.CloseOutAction += (c) =>
                {
                    this.winAdvancedSearchHelp.Close();
                };
                this.winAdvancedSearchHelp.Content = page;
                // Owner is set so that CenterOwner places the window over the main window.
                this.winAdvancedSearchHelp.Owner = Application.Current.MainWindow;
                this.winAdvancedSearchHelp.Show();
            }
            e.Handled = true;
        }

        void winAdvancedSearchHelp_Closed(object sender, EventArgs e)
        {
            this.winAdvancedSearchHelp = null;
        }

        public void CanExecuteSearchItemCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Enabled only when there is an active item to use as the search location.
            DocModelBase doc = this.GetActiveItem();
            e.CanExecute = this.CanExecuteCommand() && doc != null;
            e.Handled = true;
        }

        public void ExecuteSearchItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Gives the quick search control a delegate for reading the active item, then lets it
            // take the current location as its search scope.
            _mainOutLookPage.ucQuickSearch.GetActiveItem = this.GetActiveItem;
            _mainOutLookPage.ucQuickSearch.SetCurrentLocationForSearch();
            e.Handled = true;
        }

        public void ExecuteShowAdvancedSearch(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter may carry a model to edit; otherwise a fresh Advanced model is made.
            var decorator = e.Parameter as AldenoSearchModel;
            if (decorator == null)
            {
                decorator = new AldenoSearchModel(SearchTypes.Advanced);
            }

            var w = new UserControlAdvancedSearch(decorator);
            w.CloseOutAction += (c) =>
            {
                // Confirming runs the search with both save and dialog flags set; cancelling rolls
                // back the edits made in the dialog. In both cases the autocomplete list is
                // refreshed.
                if (c)
                {
                    this.PerformSearch(decorator, true, true);
                }
                else
                {
                    decorator.CancelSearchChanges();
                }

                _mainOutLookPage.ucQuickSearch.UpdateAutoComplete();
            };

            this.InitiateInPageDialog(w);
            e.Handled = true;
        }

        public void CanExecuteShowAdvancedSearchCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteRenameSearch(object sender, ExecutedRoutedEventArgs e)
        {
            // Works only on a saved-search node; for other nodes the event is just marked handled.
            AldenoSavedSearchViewView savedSearchView = this.GetActiveSearchItem() as AldenoSavedSearchViewView;
            if (savedSearchView != null)
            {
                UserControlRenameSearch inPageDialog = new UserControlRenameSearch(savedSearchView.Decorator.Search);
                inPageDialog.CloseOutAction += (c) =>
                {
                    if (c)
                    {
                        // The display name is copied from the renamed search before saving, then
                        // the saved-search list is reloaded so the tree shows the new name.
                        savedSearchView.DisplayName = savedSearchView.Decorator.Search.SearchName;
                        savedSearchView.Decorator.SaveSearch();
                        _mainOutLookPage.ucSearchBrowser.LoadSavedSearches();
                    }
                    else
                    {
                        savedSearchView.Decorator.CancelSearchChanges();
                    }
                };

                this.InitiateInPageDialog(inPageDialog);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Deletes the selected saved search at once, with no in-page dialog, and reloads the list,
        /// passing true.
        /// </summary>
        public void ExecuteDeleteSearch(object sender, ExecutedRoutedEventArgs e)
        {
            AldenoSavedSearchViewView savedSearchView = this.GetActiveSearchItem() as AldenoSavedSearchViewView;
            if (savedSearchView != null)
            {
                savedSearchView.Decorator.DeleteSearch();
                _mainOutLookPage.ucSearchBrowser.LoadSavedSearches(true);
            }
            e.Handled = true;
        }

        public void CanExecuteDeleteSearchCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the active search node is a saved search.
            BasicTreeViewBase savedSearch = this.GetActiveSearchItem();
            if (savedSearch != null && savedSearch is AldenoSavedSearchViewView)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        public void ExecuteSaveSearch(object sender, ExecutedRoutedEventArgs e)
        {
            // Works only when a new-search node exists; confirming saves its model and reloads the
            // saved-search list, and cancelling rolls back.
            AldenoNewSearchViewView newSearchView = this.GetNewSearchViewView();
            if (newSearchView != null)
            {
                UserControlSaveSearch inPageDialog = new UserControlSaveSearch(newSearchView.Decorator.Search);
                inPageDialog.CloseOutAction += (c) =>
                {
                    if (c)
                    {
                        newSearchView.Decorator.SaveSearch();
                        _mainOutLookPage.ucSearchBrowser.LoadSavedSearches();
                    }
                    else
                    {
                        newSearchView.Decorator.CancelSearchChanges();
                    }
                };

                this.InitiateInPageDialog(inPageDialog);
            }
            e.Handled = true;
        }

        public void CanExecuteSaveSearchCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            BasicTreeViewBase savedSearch = this.GetActiveSearchItem();
            // Only a new-search node whose model is of Advanced type can be saved; quick searches
            // keep the command disabled.
            if (savedSearch != null && savedSearch is AldenoNewSearchViewView && 
                ((AldenoNewSearchViewView)savedSearch).Decorator.SearchType == SearchTypes.Advanced)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        public void ExecuteLoadQuickSearch(object sender, ExecutedRoutedEventArgs e)
        {
            // Always builds a new QuickSearch model; a passed model is used only as a source whose
            // Search is cloned, so edits in the search bar leave the caller's model untouched.
            AldenoSearchModel decorator = e.Parameter as AldenoSearchModel;
            if (decorator == null)
            {
                decorator = new AldenoSearchModel(SearchTypes.QuickSearch);
            }
            else
            {
                decorator = new AldenoSearchModel(decorator.Search.Clone(), SearchTypes.QuickSearch);
            }

            // The search bar is forced visible by checking the box and running ShowSearchBar with
            // that value before the quick search is loaded.
            this.chkSearchBar.IsChecked = true;
            aldenoCommands.ShowSearchBar.Execute(this.chkSearchBar.IsChecked, this);

            this._mainOutLookPage.ucQuickSearch.RefreshSearch(decorator);

            e.Handled = true;
        }

        public void CanExecuteLoadQuickSearchCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecutePerformAdvancedSearch(object sender, ExecutedRoutedEventArgs e)
        {
            // Reports usage, then runs a passed model without saving it; any other parameter is
            // ignored.
            AppUsageTracker.Report("searchAdvanced", "");
            AldenoSearchModel decorator = e.Parameter as AldenoSearchModel;
            if (decorator != null)
            {
                this.PerformSearch(decorator, false, false);
            }
            e.Handled = true;
        }

        public void CanExecutePerformAdvancedSearchCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecutePerformQuickSearch(object sender, ExecutedRoutedEventArgs e)
        {
            weldeRel.AppUsageTracker.Report("searchBasic", "");
            AldenoSearchModel decorator = e.Parameter as AldenoSearchModel;
            // The parameter read above is replaced at once, so the search always runs on the quick
            // search control's own model.
            decorator = this._mainOutLookPage.ucQuickSearch.searchDecorator;
            if (decorator != null)
            {
                this.PerformSearch(decorator, false, false);
            }
            e.Handled = true;
        }

        /// <summary>
        /// A query that comes from the quick search control sets _searchInProgress. The next query
        /// from any other source clears the flag and reports false once.
        /// </summary>
        public void CanExecutePerformQuickSearchCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand();
            if (e.OriginalSource is UserControlQuickSearch)
            {
                this._searchInProgress = true;
            }
            else if (this._searchInProgress)
            {
                this._searchInProgress = false;
                // This is to get disable the search button is we click
                // the cancel button from within quick search page.
                e.CanExecute = false;
            }
            e.Handled = true;
        }

        public void ExecuteGoToLocation(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // GoToLocation asks for the path without the document name, so the folder that holds
            // the item is selected.
            DocModelBase target = this.GetActiveItem();
            if (target != null)
            {
                this.GoToLocation(target.Doc.DocID);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Resolves the containing path on the server and turns it into an outlook-bar node path.
        /// For example, if the cabinet key prints as K and the server returns A\B, the node path is
        /// K\A\B. A null path selects nothing. The selection is queued on the Dispatcher rather
        /// than done right away.
        /// </summary>
        private void GoToLocation(long docId)
        {
            string lp = this.LogicalPath(docId, false);
            if (lp != null)
            {
                // Paths from the server start at the cabinet, so the key of the Cabinets group is
                // prepended.
                lp = Path.Combine(ClientLastActiveWorkArea.ndCabinetArea.ToString(), lp);

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    _mainOutLookPage.SetOutlookBarSelectedNode(lp);
                }));
            }
        }

        /// <summary>
        /// Asks for the path including the document name and selects the node right away rather
        /// than through the Dispatcher, so it has to be called on the UI thread.
        /// </summary>
        private void GoToFolder(long docId)
        {
            string lp = this.LogicalPath(docId, true);
            if (lp != null)
            {
                lp = Path.Combine(ClientLastActiveWorkArea.ndCabinetArea.ToString(), lp);
                _mainOutLookPage.SetOutlookBarSelectedNode(lp);
            }
        }

        /// <summary>
        /// A null target does nothing; otherwise it forwards the target's Doc to the GoToDoc
        /// overload that matches its type.
        /// </summary>
        private void GoToFolder(AldenoDirectoryModel target)
        {
            if (target != null)
            {
                this.GoToDoc(target.Doc);
            }
        }

        private void GoToDoc(AldenoDocModel target)
        {
            if (target != null)
            {
                this.GoToDoc(target.Doc);
            }
        }

        private void GoToDoc(AldenoDoc target)
        {
            if (target != null)
            {
                this.GoToDoc(target.DocID);
            }
        }

        /// <summary>
        /// Selects the node of the item itself, because the document name is included, and defers
        /// the selection through the Dispatcher as GoToLocation does.
        /// </summary>
        private void GoToDoc(long docId)
        {
            string lp = this.LogicalPath(docId, true);
            if (lp != null)
            {
                lp = Path.Combine(ClientLastActiveWorkArea.ndCabinetArea.ToString(), lp);

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    _mainOutLookPage.SetOutlookBarSelectedNode(lp);
                }));
            }
        }

        public void CanExecuteGoToLocationCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // With no active item, CanExecute keeps its incoming value, false by default, so the
            // AND below stays false.
            if (this.GetActiveItem() != null)
            {
                e.CanExecute = true;
            }
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        public void ExecuteGoToItem(object sender, ExecutedRoutedEventArgs e)
        {
            DocModelBase target = this.GetActiveItem();
            if (target != null)
            {
                // The same path building and deferred selection as GoToDoc(long), done inline for
                // the active item.
                string lp = this.LogicalPath(target.Doc.DocID, true);    // Get full path
                if (lp != null)
                {
                    lp = Path.Combine(ClientLastActiveWorkArea.ndCabinetArea.ToString(), lp);

                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        _mainOutLookPage.SetOutlookBarSelectedNode(lp);
                    }));
                }
            }
            e.Handled = true;
        }

        public void ExecuteHideMainWaitDialog(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetWaitDialogStatus(string.Empty, false);
            e.Handled = true;
        }

        public void ExecuteShowMainWaitDialog(object sender, ExecutedRoutedEventArgs e)
        {
            // Unboxing cast: a parameter that is not a MoveType throws here.
            // MoveCabinetDrawerDirFile shows the moving text; every other value shows the copying
            // text.
            MoveType type = (MoveType) e.Parameter;

            this.SetWaitDialogStatus(
                type == MoveType.MoveCabinetDrawerDirFile
                    ? "WaitDialogStatusMovingItems".GetStringFromResource()
                    : "WaitDialogStatusCopyingItems".GetStringFromResource(), true);
            e.Handled = true;
        }

        /// <summary>
        /// Makes a blocking server call. It returns null when the endpoint is unreachable, or after
        /// the server error handler has run for a fault. Callers treat null as nothing to select,
        /// and other exceptions propagate.
        /// </summary>
        private string LogicalPath(long docID, bool includeDocName = false)
        {
            using (ServerTasksClient cln = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return cln.DocGetLogicalPath(docID, includeDocName);
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in LogicalPath()");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> fault)
                {
                    AldenoUtil.RunServerErrorHandler(fault.Detail);
                }
                finally
                {
                    // Close (or Abort when faulted) is called here and Dispose runs again at the end
                    // of the using block; both act on the same client.
                    cln.CloseOrAbort();
                }
            }

            return null;
        }

        public void ExecuteCancelSearch(object sender, ExecutedRoutedEventArgs e)
        {
            this.CancelSearch();
            e.Handled = true;
        }

        private void PerformSearch(AldenoSearchModel decorator, bool saveAfterSearch, bool executedAdvancedSearchDialog)
        {
            // Cancelling first means only one search thread runs at a time. Storing the model in
            // currentSearch lets CancelSearch roll it back.
            this.CancelSearch();
            this.SetSearchInProgress(true);

            this.currentSearch = decorator;
            this.threadSearch = new Thread(() =>
            {
                try
                {
                    AldenoDirectoriesAndFiles results = new AldenoDirectoriesAndFiles();
                    // Non-short-circuit OR: a brand new search skips the server query unless it
                    // came from the advanced dialog. From the quick bar that is false|false, so
                    // empty results are used; from the dialog it is true, so the server is
                    // queried. The completion step runs either way.
                    if (!decorator.BrandNewSearch | executedAdvancedSearchDialog)
                    {
                        results = this.threadSearch_DoWork(decorator);
                    }
                    this.threadSearch_RunWorkerCompleted(results, decorator, saveAfterSearch, !decorator.BrandNewSearch | executedAdvancedSearchDialog);
                }
                catch (ThreadAbortException)
                {
                    // CancelSearch aborts this thread; ResetAbort stops the exception being
                    // re-raised at the end of the catch, so finally runs and the thread ends
                    // quietly.
                    Thread.ResetAbort();
                }
                catch (FaultException<AldenoServerError> fault)
                {
                    AldenoUtil.RunServerErrorHandler(fault.Detail);
                    this.CancelSearch();
                }
                catch (Exception e1)
                {
                    DebugLogger.WriteExceptionWithComments(e1, "Caught in ThreadSearch");
                }
                finally
                {
                    this.SetSearchInProgress(false);
                }
            });

            // A background thread does not keep the process alive at shutdown.
            this.threadSearch.IsBackground = true;
            this.threadSearch.Start();
        }

        public void CancelSearch()
        {
            // Aborts only a live thread and always drops the reference, so a finished thread is
            // simply forgotten.
            if (this.threadSearch != null && threadSearch.IsAlive)
            {
                this.threadSearch.Abort();
            }
            this.threadSearch = null;

            if (this.currentSearch != null)
            {
                // Only models of searches that are not new get their edits rolled back.
                if (!currentSearch.IsNewSearch)
                {
                    this.currentSearch.CancelSearchChanges();
                }
                this.currentSearch = null;
            }

            this.SetSearchInProgress(false);
        }

        /// <summary>
        /// Returns an empty result set when the endpoint is unreachable; server faults propagate to
        /// the catch in PerformSearch.
        /// </summary>
        private AldenoDirectoriesAndFiles threadSearch_DoWork(AldenoSearchModel decorator)
        {
            AldenoDirectoriesAndFiles results = new AldenoDirectoriesAndFiles();

            using (ServerTasksClient cln = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    results = cln.Search(decorator.Search, decorator.SearchType, decorator.IgnoreAttributes);
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in threadSearch_DoWork()");
                    DebugLogger.WriteException(e);
                }
                finally
                {
                    cln.CloseOrAbort();
                }
            }

            return results;
        }

        /// <summary>
        /// Runs on the search thread; only the result display is moved to the UI thread.
        /// </summary>
        private void threadSearch_RunWorkerCompleted(AldenoDirectoriesAndFiles results, AldenoSearchModel decorator, bool saveAfterSearch, bool searchHasBeenPerformed)
        {
            this.currentSearch = null;
            // The model's backup is set to its current search before the new and saved cases
            // branch.
            decorator.SetBackupSearchToCurrentSearch();
            if (decorator.IsNewSearch)
            {
                if (searchHasBeenPerformed)
                {
                    AldenoNewSearchViewView view = this.GetNewSearchViewView();
                    if (view != null)
                    {
                        // The new-search view gets a fresh model over a clone, so it keeps the
                        // searched criteria apart from the model the dialog or bar goes on
                        // editing.
                        view.Decorator = new AldenoSearchModel(decorator.Search.Clone(), decorator.SearchType);
                    }
                }
            }
            else
            {
                // Saved searches are written back only when asked, which is the advanced-dialog
                // confirm path.
                if (saveAfterSearch)
                {
                    decorator.SaveSearch();
                }
            }

            if (results != null)
            {
                // Results are flattened into one list in the order drawers, directories, files.
                List<AldenoDoc> docs = new List<AldenoDoc>();
                docs.AddRange(results.Drawers.ConvertAll(d => (AldenoDoc)d));
                docs.AddRange(results.Directories.ConvertAll(d => (AldenoDoc)d));
                docs.AddRange(results.Files.ConvertAll(d => (AldenoDoc)d));

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (decorator.IsNewSearch)
                    {

                        this.SetAndDisplayNewSearchResults(docs);
                    }
                    else
                    {
                        // The saved-search node is read when the dispatched action runs, so it is
                        // whichever node is selected at that moment.
                        AldenoSavedSearchViewView savedSearch = this._mainOutLookPage.ucSearchBrowser.SelectedNode as AldenoSavedSearchViewView;
                        this.SetAndDisplaySavedSearchResults(docs, savedSearch);
                    }
                }));
            }
        }

        private void ExecuteLogInCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter becomes null if it is not an AldenoApiCommand; the site name passed is
            // empty.
            AldenoApiCommand apiCommand = e.Parameter as AldenoApiCommand;

            PerformLogIn(apiCommand, "");
            e.Handled = true;
        }
        private void ExecuteLogInWindowsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Windows log-in takes the site name from the parameter and passes no API command.
            string siteName = e.Parameter as string;
            PerformLogIn(null, siteName);
            e.Handled = true;
        }
    }
}
