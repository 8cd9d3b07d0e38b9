/*
 * Hosts a navigation pane (cabinet, my-cabinet, saved-search and workflow groups) beside a
 * content-area page shown in a frame, and tracks which pane and item the user is working in.
 * Browser controls and the content area report focus, active-item and selected-item changes to
 * shared handlers, keyed by a ClientLastActiveWorkArea sender ID. Selection handlers capture the
 * current tree node or grid item. Active handlers then push that node into the content area and
 * store its path in UserSettings. The stored path is a backslash-separated string whose first
 * segment names a group, and SetOutlookBarSelectedNode replays it to reselect the group and expand
 * the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Windows.OutlookBar;
using melvaLia.GUI.Client.UserControls;
using melvaLia.GUI.Client;
using client = melvaLia.GUI.Client;
using System.Windows.Navigation;
using System.Windows;
using weldeRel.Commands;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Data;
using weldeRel.Util;
using System.Windows.Controls;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using System.CodeDom;


namespace selnoTo.Pages
{
    public partial class pageOutlookBar : System.Windows.Controls.Page
    {
        /// <summary>
        /// The single content page, created in the constructor and hosted in frameProfileView; the
        /// show/hide and item members forward to it.
        /// </summary>
        private pageContentViewArea _ActiveContentArea;
        /// <summary>
        /// Grid item last reported as selected by the content area; reset to null whenever a
        /// tree-side sender or the workflow area reports a selection.
        /// </summary>
        private AldenoDocDataGridView _aViewItem;
        /// <summary>
        /// Tree node last reported as selected by a browser; SetActiveTreeNode hands this value to
        /// the content area.
        /// </summary>
        private IAldenoTreeViewContentLoadable _aTreeNode;
        /// <summary>
        /// Last pane that reported focus or a selection; starts as the cabinet area.
        /// </summary>
        public ClientLastActiveWorkArea ActiveWorkArea { get; set; }
        /// <summary>
        /// Raised after every active-item change, including ones from the content area that do not
        /// touch the tree node.
        /// </summary>
        public event Action ActiveTreeNodeChanged;
        /// <summary>
        /// Raised from Page_Loaded, after the context-menu command targets have been set.
        /// </summary>
        public event Action PageOutlookBarLoaded;

        /// <summary>
        /// Non-null only after the content area reported a selection under ndNavigation and no tree
        /// selection has come in since.
        /// </summary>
        public AldenoDocDataGridView ActiveViewItem
        {
            get
            {
                return _aViewItem;
            }
        }

        public IAldenoTreeViewContentLoadable ActiveTreeNode
        {
            get
            {
                return _aTreeNode;
            }
        }

        /// <summary>
        /// Falls back to a new empty list, so callers never receive null; changes to that fallback
        /// list affect nothing.
        /// </summary>
        public List<AldenoDocDataGridView> SelectedItems
        {
            get
            {
                if (_ActiveContentArea != null) return _ActiveContentArea.SelectedItems;
                return new List<AldenoDocDataGridView>();
            }
        }
        /// <summary>
        /// Same empty-list fallback as SelectedItems when no content area exists.
        /// </summary>
        public List<AldenoDocDataGridView> AllItems
        {
            get
            {
                if (_ActiveContentArea != null) return _ActiveContentArea.AllItems;
                return new List<AldenoDocDataGridView>();
            }
        }

        public pageOutlookBar()
        {
            InitializeComponent();
            // Default before any control reports focus, so ActiveWorkArea is never unset.
            ActiveWorkArea = ClientLastActiveWorkArea.ndCabinetArea;

            //wire up the acive and selected treeItemChange events for the 2 different trees
            ucCabinetFolderBrowser.ActiveItemChanged += ActiveTreeViewItemChanged;
            // All four browsers share one handler; the sender ID they pass tells the handler which
            // pane raised the change.
            ucMyCabinetsFolderBrowser.ActiveItemChanged += ActiveTreeViewItemChanged;
            ucSearchBrowser.ActiveItemChanged += ActiveTreeViewItemChanged;
            ucWorkflowArea.ActiveItemChanged += ActiveTreeViewItemChanged;

            ucCabinetFolderBrowser.SelectedItemChanged += SelectedTreeViewItemChanged;
            ucMyCabinetsFolderBrowser.SelectedItemChanged += SelectedTreeViewItemChanged;
            ucSearchBrowser.SelectedItemChanged += SelectedTreeViewItemChanged;
            ucWorkflowArea.SelectedItemChanged += SelectedTreeViewItemChanged;

            // Only the workflow area has this event; it carries the folder view and document ID so
            // the grid row can be selected.
            ucWorkflowArea.SelectedWorkflowItemChanged += SelectedWorkflowItemChanged;

            //wire up the notification of which tree grabbed focus
            ucCabinetFolderBrowser.GotFocusNotify = NotifyBrowserControlHasFocus;
            // These are plain delegate assignments, not event subscriptions, so each one replaces
            // any handler set earlier on that control.
            ucMyCabinetsFolderBrowser.GotFocusNotify = NotifyBrowserControlHasFocus;
            ucSearchBrowser.GotFocusNotify = NotifyBrowserControlHasFocus;
            ucWorkflowArea.GotFocusNotify = NotifyBrowserControlHasFocus;

            //inform other tree of dragItem over for refresh purposes.
            ucCabinetFolderBrowser.OnSuccessfulDragItems += RefreshOtherCabinetTreeView;
            // A drag into one cabinet tree refreshes the affected cabinets in the other tree; see
            // RefreshOtherCabinetTreeView.
            ucMyCabinetsFolderBrowser.OnSuccessfulDragItems += RefreshOtherCabinetTreeView;

            // These sender IDs are what the browsers pass back to the shared handlers. The loaded
            // handlers below assign the same values again.
            ucCabinetFolderBrowser.SenderID = ClientLastActiveWorkArea.ndCabinetArea;
            ucMyCabinetsFolderBrowser.SenderID = ClientLastActiveWorkArea.ndMyCabinetArea;

            //new 6/19/2007 with content area control to load the multiple file displays.

            _ActiveContentArea = new pageContentViewArea();
            // The content area reports through the same handlers as the trees.
            // HandleActiveItemChanged skips its sender IDs so that it does not overwrite the node
            // it was given.
            _ActiveContentArea.ActiveItemChange = ActiveTreeViewItemChanged;
            _ActiveContentArea.SelectedItemChange = SelectedTreeViewItemChanged;
            _ActiveContentArea.GotFocusNotify = NotifyBrowserControlHasFocus;
            // Lets the content area expand the cabinet tree to a path, for example when a folder
            // in the grid is opened.
            _ActiveContentArea.FolderViewExpanchionFunction = ucCabinetFolderBrowser.ExpandToNode;
            _ActiveContentArea.OnSuccessfulDragItems += RefreshOtherCabinetTreeView;

            // Navigating to an object carries no Uri, so frameProfileView_Navigating lets this
            // navigation through.
            frameProfileView.Navigate(_ActiveContentArea);

            //load the user layout to provide backword compatibility to app.config. Until user starts changing it.
            outlookPaneWidth = outlookBar.Width;
     
            // The markup width must be captured before this call, because LoadUserLayout falls
            // back to it when no width has been saved.
            LoadUserLayout();

        }
        /// <summary>
        /// Overload cabinet list.
        /// </summary>
        /// <param name="cabinetIDs"></param>
        private void RefreshOtherCabinetTreeView(List<long> cabinetIDs)
        {
            // Each ID is refreshed separately; an empty list does nothing.
            foreach (long cabID in cabinetIDs)
            {
                RefreshOtherCabinetTreeView(cabID);
            }
        }
        /// <summary>
        /// Called from code outside of the UCs.
        /// </summary>
        /// <param name="cabID"></param>
        public void RefreshOtherCabinetTreeView(long  cabID)
        {

            // Refreshes the tree that is not showing, so it picks up changes made in the visible
            // one. When the search group or any other group is showing, nothing is refreshed.
            ClientLastActiveWorkArea cTree = CurrentlyActiveTreeView();
            if (cTree == ClientLastActiveWorkArea.ndCabinetArea)
            {
                ucMyCabinetsFolderBrowser.RefreshCabinet(cabID);
                return;
            }
            if (cTree == ClientLastActiveWorkArea.ndMyCabinetArea)
            {
                ucCabinetFolderBrowser.RefreshCabinet(cabID);
                return;
            }
        }

        public void SetAndDisplayNewSearchResults(List<AldenoDoc> dList)
        {
            // Each document is wrapped in a model matching its runtime type. The search group is
            // then selected before the browser receives the results.
            List<AldenoDocModel> PList = new List<AldenoDocModel>();
            dList.ForEach(c => { PList.Add(MakeAldenoDecorator(c)); });
            outlookBar.Groups[ClientLastActiveWorkArea.ndBasket.ToString()].IsSelected = true;
            ucSearchBrowser.SetNewSearchResults(PList);
        }

        public void SetSearchViewActive()
        {
            outlookBar.Groups[ClientLastActiveWorkArea.ndBasket.ToString()].IsSelected = true; 
        }

        public void SetAndDisplaySavedSearchResults(List<AldenoDoc> dList, AldenoSavedSearchViewView savedSearchView)
        {
            List<AldenoDocModel> PList = new List<AldenoDocModel>();
            dList.ForEach(c => { PList.Add(MakeAldenoDecorator(c)); });
            outlookBar.Groups[ClientLastActiveWorkArea.ndBasket.ToString()].IsSelected = true;
            ucSearchBrowser.SetSavedSearchResults(PList, savedSearchView);
        }

        private AldenoDocModel MakeAldenoDecorator(AldenoDoc c)
        {
            // Drawer is tested before directory, and anything else falls through to the file
            // model. If the object is not an AldenoFile, the "as" cast passes null to the model.
            if (c is AldenoDrawer)
                return new AldenoDrawerModel((AldenoDrawer)c);
            if (c is AldenoDirectory)
                return new AldenoDirectoryModel((AldenoDirectory)c);
            return new AldenoFileModel(c as AldenoFile);
        }
        /// <summary>
        /// This is a poorly design method when used from the outside for that grabbes both browser trees and the byproducts of the saved search (select views).
        /// </summary>
        /// <returns></returns>

        public List<AldenoCabinetModel> GetCabinetsInTreeView()
        {
            // Reads only the main cabinet browser, not the my-cabinets browser, and skips null
            // entries.
            List<AldenoCabinetModel> cList = new List<AldenoCabinetModel>();
            foreach (CabinetTreeViewView c in ucCabinetFolderBrowser.CabinetCollection)
            {
                if (c != null)
                    cList.Add(c.DCab);
            }
            return cList;

        }

        public CabinetTreeViewView GetCabinetView(long cabinetId)
        {
            foreach (CabinetTreeViewView c in ucCabinetFolderBrowser.CabinetCollection)
            {
                // Returns the first view whose CabID matches, or null when none does.
                if (c.CabID == cabinetId)
                    return c;
            }
            return null;
        }

        public List<CabinetTreeViewView> GetAllCabinetViews()
        {
            List<CabinetTreeViewView> cView = new List<CabinetTreeViewView>();
            foreach (CabinetTreeViewView c in ucCabinetFolderBrowser.CabinetCollection)
            {
                cView.Add(c);
            }
            return cView;
        }


        
        public bool HasCabinets()
        {
            // True when the main cabinet browser holds at least one cabinet.
            return (ucCabinetFolderBrowser.CabinetCollection.Count > 0);
        }

        private void NotifyBrowserControlHasFocus(ClientLastActiveWorkArea senderID)
        {
            // Only records the pane; selection and active-node state are not touched.
            ActiveWorkArea = senderID;
        }

        public ClientLastActiveWorkArea CurrentlyActiveTreeView()
        {
            // Checks groups in a fixed order and returns the first selected one. With none of
            // these three selected, for example the workflow group, it falls back to
            // ndMyCabinetArea, which RefreshOtherCabinetTreeView then treats as the my-cabinet
            // tree.
            if (outlookBar.Groups[ClientLastActiveWorkArea.ndCabinetArea.ToString()].IsSelected) 
                return ClientLastActiveWorkArea.ndCabinetArea;
            
            if (outlookBar.Groups[ClientLastActiveWorkArea.ndMyCabinetArea.ToString()].IsSelected) 
                return ClientLastActiveWorkArea.ndMyCabinetArea;

            if (outlookBar.Groups[ClientLastActiveWorkArea.ndBasket.ToString()].IsSelected)
                return ClientLastActiveWorkArea.ndBasket;
            
            return ClientLastActiveWorkArea.ndMyCabinetArea;
        }
        /// <summary>
        /// Path is full tree view info path stored in user
        /// </summary>
        /// <param name="nodePath"></param>
        
        public void SetOutlookBarSelectedNode(string nodePath)
        {
            SetOutlookBarSelectedNode(nodePath, false);
        }

        public void SetOutlookBarSelectedNode(string nodePath, bool onlySetGroup){

            string outlookPanelGroupType;
            if ( string.IsNullOrEmpty( nodePath)) return;
            // Empty segments are dropped, so "\\ndCabinetArea\\\\Legal" yields
            // ["ndCabinetArea","Legal"]. A path of only backslashes yields an empty list and
            // nothing happens.
            List<string> nodeList = new List<string> ( nodePath.Split( new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries ));
            if (nodeList.Count > 0)
            {
                // The first segment is the group key and the rest is the node path:
                // "ndCabinetArea\\Legal\\Contracts" selects the cabinet group and expands to
                // "Legal\\Contracts".
                outlookPanelGroupType = nodeList.First();
                nodeList.RemoveAt(0);
                // Deferred to the dispatcher, so the group switch and expansion happen after the
                // caller returns, once the current UI work has finished.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // An unknown group key is ignored silently. When onlySetGroup is true, the
                    // group is selected but nothing is expanded.
                    if (outlookBar.Groups.ContainsKey(outlookPanelGroupType))
                    {
                        outlookBar.Groups[outlookPanelGroupType].IsSelected = true;
                        if (outlookPanelGroupType == ClientLastActiveWorkArea.ndCabinetArea.ToString() && !onlySetGroup)
                        {
                            ucCabinetFolderBrowser.ExpandToNode(string.Join("\\", nodeList.ToArray()));
                        }
                        else if (outlookPanelGroupType == ClientLastActiveWorkArea.ndMyCabinetArea.ToString() && !onlySetGroup)
                        {
                            ucMyCabinetsFolderBrowser.ExpandToNode(string.Join("\\", nodeList.ToArray()));
                        }
                        else if (outlookPanelGroupType == ClientLastActiveWorkArea.ndBasket.ToString() && !onlySetGroup)
                        {
                            ucSearchBrowser.SelectSavedSearchNode(string.Join("\\", nodeList.ToArray()));
                        }
                    }

                }));
            }

        }

        /// <summary>
        /// used for bootstrap init when workflow buttons not shown at all
        /// </summary>
        /// <param name="showGroup"></param>
        public void SetWorkflowOutlookGroupVisible(bool showGroup)
        {
            // Does nothing if the group was already removed by DeleteLegacyWorkflowButtons.
            if (outlookBar.Groups.ContainsKey(ClientLastActiveWorkArea.ndWorkflowArea.ToString()))
            {
                outlookBar.Groups[ClientLastActiveWorkArea.ndWorkflowArea.ToString()].Visibility = showGroup ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        public void DeleteLegacyWorkflowButtons()
        {
            if (outlookBar.Groups.ContainsKey(ClientLastActiveWorkArea.ndWorkflowArea.ToString()))
            {
                OutlookBarGroup grp = outlookBar.Groups[ClientLastActiveWorkArea.ndWorkflowArea.ToString()];
                // The group objects remain in their markup fields, so AddLegacyWorkflowButtons can
                // put them back later.
                outlookBar.Groups.Remove(grp);
            }
            if (outlookBar.Groups.ContainsKey(ClientLastActiveWorkArea.ndAdvancedWorkflowArea.ToString()))
            {
                OutlookBarGroup grp = outlookBar.Groups[ClientLastActiveWorkArea.ndAdvancedWorkflowArea.ToString()];
                outlookBar.Groups.Remove(grp);
            }
        }

        public void AddLegacyWorkflowButtons()
        {
            // The key checks prevent adding a group twice. Restored groups are appended after the
            // existing ones.
            if (! outlookBar.Groups.ContainsKey(ClientLastActiveWorkArea.ndWorkflowArea.ToString()))
            {
                outlookBar.Groups.Add(outlookBarGroupWorkflowArea);
            }
            if (! outlookBar.Groups.ContainsKey(ClientLastActiveWorkArea.ndAdvancedWorkflowArea.ToString()))
            {
                outlookBar.Groups.Add(outlookBarGroupAdvancedWorkflowArea);
            }
        }


        public void SetSearchBarVisible(bool isVisible)
        {
            //set visible
            pnlQuickSearch.Visibility = (isVisible ? Visibility.Visible : Visibility.Collapsed);
            // Cabinets are reloaded only when the bar is shown, so the search scope is current;
            // hiding it does no work.
            if (isVisible)
            {
                //refresh cabinets.
                ucQuickSearch.RefreshCabinets();
            }
        }
        
        public TreeViewViewBase FindNode(long CabID, long DocID)
        {
            return ucCabinetFolderBrowser.FindNode(CabID, DocID);
        }

        /// <summary>
        /// docID added to handle edge cases where multiple docs with same path exist.  Multiple workflows on the same email or docs inside simple workflow was having this problem.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="docID"></param>
        private void HandleSelectedWorkflowItemChanged(AldenoDirectoryTreeViewView view, long docID)
        {
            // Runs on a background task (see SelectedWorkflowItemChanged) before the grid row is
            // selected on the UI thread.
            if (view != null)//we are getting docid of folder over a -1
                _ActiveContentArea.ActiveTreeNode = view;

        }

        /// <summary>
        /// Not sure why the selected workflow item is especial.  combined old and new ways.  Tricky because tree and content area already communicating in a way.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="docID"></param>
        private void SetGridRecordAsSelected(AldenoDirectoryTreeViewView view, long docID){
            if (view != null)//we are getting docid of folder over a -1
            {
                // Marking the content area as focused first makes later commands act on the grid
                // row rather than the workflow tree.
                NotifyBrowserControlHasFocus(ClientLastActiveWorkArea.ndNavigation);
                _ActiveContentArea.ucFolderContentArea.SetGridRecordAsSelected(docID);
            }
        }

        private void HandleActiveItemChanged(ClientLastActiveWorkArea senderID)
        {
            // Navigation and content-area senders do not replace the content area's node, because
            // the change came from inside it. The event below is raised in every case.
            if (senderID != ClientLastActiveWorkArea.ndNavigation && senderID != ClientLastActiveWorkArea.ndContentArea)
                SetActiveTreeNode(senderID);
            //create event
            if (ActiveTreeNodeChanged != null)
            {
                ActiveTreeNodeChanged();
            }
        }

        private void HandleSelectedItemChanged(ClientLastActiveWorkArea senderID)
        {
            ActiveWorkArea = senderID;
            // Tree senders clear the grid item and take that tree's selected node. ndNavigation
            // keeps the tree node and only takes the grid item. The workflow area clears both. Any
            // other sender, such as ndContentArea, only updates ActiveWorkArea.
            switch (senderID)
            {
                case ClientLastActiveWorkArea.ndCabinetArea:
                    _aViewItem = null;
                    _aTreeNode = ucCabinetFolderBrowser.SelectedNode;
                    break;
                case ClientLastActiveWorkArea.ndMyCabinetArea:
                    _aViewItem = null;
                    _aTreeNode = ucMyCabinetsFolderBrowser.SelectedNode;
                    break;
                case ClientLastActiveWorkArea.ndNavigation:
                    _aViewItem = _ActiveContentArea.SelectedViewItem;
                    break;
                case ClientLastActiveWorkArea.ndBasket:
                    _aViewItem = null;
                    _aTreeNode = ucSearchBrowser.SelectedNode;
                    break;
                case ClientLastActiveWorkArea.ndWorkflowArea:
                    _aViewItem = null;
                    _aTreeNode = null;
                    break;
            }

        }

        /// <summary>
        /// Hands the active tree node to the content area and keeps its path as the last displayed node.
        /// </summary>
        private void SetActiveTreeNode(ClientLastActiveWorkArea wArea)
        {
            // Reads _aTreeNode, which is set only by HandleSelectedItemChanged. If the active
            // change arrives before the selection change, the content area gets the previous node.
            _ActiveContentArea.ActiveTreeNode = _aTreeNode;
            // Melrera and shared-file nodes are never persisted as the last path, so startup
            // restore does not reopen them. The path is the group key combined with the node's
            // full path, e.g. "ndCabinetArea\\Legal".
            if (!(_ActiveContentArea.ActiveTreeNode is AldenoMelreRaFolderTreeViewView) && !(_ActiveContentArea.ActiveTreeNode is AldenoShareFileTreeViewView))
                UserSettings.Instance.LastDisplayedTreeViewNodePath = _aTreeNode == null ? string.Empty : Path.Combine(wArea.ToString(), _aTreeNode.FullPath);
        }


        /// <summary>
        /// If a new tree view needs to be refreshed because of cabinet add, this is the global method to call.
        /// </summary>
        internal void RefreshCabinetList()
        {
            // Only the visible group's list is reloaded; for the search group that means the
            // quick-search cabinet list.
            switch (CurrentlyActiveTreeView())
            {
                case ClientLastActiveWorkArea.ndCabinetArea:
                    ucCabinetFolderBrowser.RefreshCabinetList(true);
                    break;
                case ClientLastActiveWorkArea.ndMyCabinetArea:
                    ucMyCabinetsFolderBrowser.RefreshCabinetList(true);
                    break;
                case ClientLastActiveWorkArea.ndBasket:
                    ucQuickSearch.RefreshCabinets();
                    break;
            }
            //restore the selected nodepath   Can this clear the active top node?  needed to comeback from cabinet props.
            SetOutlookBarSelectedNode(UserSettings.Instance.LastDisplayedTreeViewNodePath);
        }

        public void RefreshAdvancedWorkflowList()
        {
            // Unlike the legacy workflow group, this list is refreshed only on request, not on
            // group selection.
            ucAdvancedWorkflowArea.RefreshWorkflowInstances();
        }

        /// <summary>
        /// For document preview.
        /// </summary>
        /// <param name="show"></param>
        public void ShowHideWinFormPreviews(bool show)
        {
            // Each show/hide call here is forwarded to the content area, which owns the previews,
            // panes and grid columns.
            if (_ActiveContentArea != null)
            {
                _ActiveContentArea.ShowHideWinFormPreviews(show);
            }
        }

        public void ShowHideOutlookPane(bool show)
        {
            // Collapsing frees the pane's width for the content frame. The stored width is
            // untouched, so SaveUserLayout still records it.
            outlookBar.Visibility = (show ? Visibility.Visible : Visibility.Collapsed);
        }

        public void ShowHideContentView(bool show)
        {
            if (_ActiveContentArea != null)
            {
                _ActiveContentArea.ShowHideContentView(show);
            }
        }

        
        public void ShowHideDetailsView(bool show)
        {
            if (_ActiveContentArea != null)
            {
                _ActiveContentArea.ShowHideDetailsView(show);
            }
        }

        public void ShowHideProfileView(bool show)
        {
            if (_ActiveContentArea != null)
            {
                _ActiveContentArea.ShowHideProfileView(show);
            }
        }

        public void ShowFileSpecificColumns(bool show)
        {
            // Unlike the neighbouring methods, this one has no null check and calls the content
            // area directly.
            _ActiveContentArea.ShowFileSpecificColumns(show);
        }

        public void ReloadDocumentComments()
        {
            if (_ActiveContentArea != null)
            {
                _ActiveContentArea.ReloadDocumentComments();
            }
        }

        /// <summary>
        /// Directly from the toggle buttons in teh toolstrip.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="show"></param>
        public void ShowHideColumn(ContentGridColumns column, bool show)
        {
            if (_ActiveContentArea != null)
            {
                _ActiveContentArea.ShowHideColumn(column, show);
            }
        }


        /// <summary>
        /// Width from the markup, captured in the constructor before LoadUserLayout can change it.
        /// </summary>
        double outlookPaneWidth = 0;
        public void LoadUserLayout()
        {
            double savedWidth = UserSettings.Instance.OutlookPaneWidth;
            // A saved value of -1 or less means no width was stored. For example, -1 keeps the
            // markup width and 240 sets 240.
            if (savedWidth > -1) 
                outlookBar.Width = savedWidth ;
            else
                outlookBar.Width = outlookPaneWidth;
        }

        public void SaveUserLayout()
        {
            // The group name is saved only while a group is selected, so a previously stored name
            // survives otherwise.
            UserSettings.Instance.OutlookPaneWidth = outlookBar.Width;
            if (outlookBar.SelectedGroup != null)
            {
                UserSettings.Instance.OutlookBarSelectedGroup = outlookBar.SelectedGroup.Name;
            }

            if (_ActiveContentArea != null)
            {
                _ActiveContentArea.SaveUserLayout();
            }
        }

        public void SetSearchInProgress(bool searching)
        {
            // Queued on the dispatcher so background search code can call this without touching
            // the control from another thread.
            this.Dispatcher.BeginInvoke(new Action(()=>
            {
                ucQuickSearch.SetSearchInProgress(searching);
            }));
        }
        #region eventHandling

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //Set Window settings.
            ucCabinetFolderBrowser.ContextMenuCommandTarget = Window.GetWindow(this);
            // Window.GetWindow needs the page to be attached to its window, which is why this runs
            // on Loaded rather than in the constructor. Context-menu commands then route to the
            // host window.
            ucMyCabinetsFolderBrowser.ContextMenuCommandTarget = Window.GetWindow(this);
            if (PageOutlookBarLoaded != null)
                PageOutlookBarLoaded();
        }


        private void ucCabinetFolderBrowser_aldenoUserControlLoaded()
        {
            // Sets the same sender ID as the constructor once the control has loaded, so the ID
            // the shared handlers depend on is in place.
            ucCabinetFolderBrowser.SenderID = ClientLastActiveWorkArea.ndCabinetArea;
        }

        private void ucMyCabinetsFolderBrowser_aldenoUserControlLoaded()
        {
            ucMyCabinetsFolderBrowser.SenderID = ClientLastActiveWorkArea.ndMyCabinetArea;

        }


        private void SelectedWorkflowItemChanged (AldenoDirectoryTreeViewView view, long docID)
        {
              // The content area's node is set off the UI thread. The grid selection is queued to
              // the dispatcher only after that call returns, so the row is chosen against the new
              // folder.
              Task.Factory.StartNew(()=>
            {
                HandleSelectedWorkflowItemChanged(view, docID);
                this.Dispatcher.BeginInvoke(new Action(()=> 
                {
                    SetGridRecordAsSelected(view, docID);
                }));

            });
        }
        private void ActiveTreeViewItemChanged(ClientLastActiveWorkArea senderID)
        {
            HandleActiveItemChanged(senderID);
        }
        private void SelectedTreeViewItemChanged(ClientLastActiveWorkArea senderID)
        {
            HandleSelectedItemChanged(senderID);
        }
        private void outlookBar_SelectedGroupChanging(object sender, Infragistics.Windows.OutlookBar.Events.SelectedGroupChangingEventArgs e)
        {
            // Switching groups reloads that group's data and reselects its node before the switch
            // completes. The advanced workflow group has no branch here.
            if (e.NewSelectedOutlookBarGroup.Key == ClientLastActiveWorkArea.ndCabinetArea.ToString())
            {
                ucCabinetFolderBrowser.RefreshCabinetList(true);
                ucCabinetFolderBrowser.ReselectNode();
            }
            else if (e.NewSelectedOutlookBarGroup.Key == ClientLastActiveWorkArea.ndMyCabinetArea.ToString())
            {
                ucMyCabinetsFolderBrowser.RefreshCabinetList(true);
                ucMyCabinetsFolderBrowser.ReselectNode();
            }
            else if (e.NewSelectedOutlookBarGroup.Key == ClientLastActiveWorkArea.ndBasket.ToString())
            {
                ucSearchBrowser.LoadSavedSearches();
                ucSearchBrowser.ReselectNode();
            }
            else if (e.NewSelectedOutlookBarGroup.Key == ClientLastActiveWorkArea.ndWorkflowArea.ToString())
            {
                LoadWorkflow();
            }
            // Any group switch stores just the group key. A later active node overwrites it with
            // the full path, so a restore with no node chosen only reselects the group.
            UserSettings.Instance.LastDisplayedTreeViewNodePath = e.NewSelectedOutlookBarGroup.Key;
        }

        private void frameProfileView_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            //allow links to work and cancel those driections.
            if (e.Uri != null)
            {
                //take link and send out to default site.
                AldenoUtil.LaunchWebSite(e.Uri.ToString());
                // Any navigation with a Uri, such as a clicked link, is handed to the default
                // browser and cancelled, so the frame keeps showing the content area.
                e.Cancel = true;
            }
        }
        public void LoadWorkflow()
        {
            // Loads the workflow data before selecting the workflow area.
            ucWorkflowArea.LoadWorkflow();
            ucWorkflowArea.SelectWorkflowArea();
          
        }

        #endregion
    }
}
