/*
 * Drives a tree of search entries whose two fixed roots are a new-search node at index 0 and a
 * saved-searches header at index 1, with the control as its own DataContext. A selection change or
 * a left click on a node runs the search command that fits the node's decorator, while a
 * double-click opens the advanced or quick search editor instead. SetNewSearchResults and
 * SetSavedSearchResults attach results to a node, select it and raise both notification events
 * with ndBasket. Preview handlers swallow most mouse and keyboard input on the tree, letting only
 * search nodes and scrollbar chrome respond. The nodeAlreadySelected flag links the
 * selection-changed and mouse-down handlers so one click does not search twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlSearchBrowserArea.xaml
    /// </summary>
    public partial class UserControlSearchBrowserArea
    {
        /// <summary>
        /// Allows tracking of nodes that have already been selected
        /// </summary>
        private bool nodeAlreadySelected;

        #region notification handling
        /// <summary>
        ///     Notify when a child item has changed
        /// </summary>
        public event Action<ClientLastActiveWorkArea> ActiveItemChanged;
        /// <summary>
        ///     Notify when a child's selection has changed
        /// </summary>
        public event Action<ClientLastActiveWorkArea> SelectedItemChanged;
        #endregion notification handling

        #region Browser Data
        /// <summary>
        /// Written by SelectNode, the double-click handler and SetNewSearchResults; outside code
        /// reads it only through SelectedNode.
        /// </summary>
        private IAldenoTreeViewContentLoadable _selectedNode;
        public IAldenoTreeViewContentLoadable SelectedNode
        {
            get { return _selectedNode; }
        }

        /// <summary>
        /// Other methods rely on the order set in the constructor: index 0 is treated as the
        /// new-search node and index 1 as the saved-searches header.
        /// </summary>
        public BindingList<BasicTreeViewBase> SearchOptions { get; set; }
        #endregion

        /// <summary>
        /// Called with ndBasket whenever the control gets focus, if a caller has set it.
        /// </summary>
        public Action<ClientLastActiveWorkArea> GotFocusNotify { get; set; }
        /// <summary>
        /// Maintains data binding for internal WPF controls
        /// </summary>
        public UserControlSearchBrowserArea()
        {
            InitializeComponent();
            // Lets the XAML bind to SearchOptions on this same object.
            DataContext = this;

            SearchOptions = new BindingList<BasicTreeViewBase>();
            SearchOptions.Add(new AldenoNewSearchViewView("UserControlSearchBrowserAreaNewSearch".GetStringFromResource()));
            SearchOptions.Add(new AldenoSavedSearchesHeaderViewView("SavedSearches".GetStringFromResource()));

            // Passing true registers the handler for already-handled events too, so it still runs
            // when the tree items mark the left mouse-down as handled.
            treeViewSearch.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(treeViewSearch_MouseLeftButtonDown), true);

            #region This is a hack to prevent the Search list appearing gray when it doesn't have the focus.  Now it appears the same either way.
            treeViewSearch.PreviewGotKeyboardFocus += treeViewSearch_PreviewKeyDown;
            treeViewSearch.PreviewMouseLeftButtonDown += treeViewSearch_PreviewMouseLeftButtonDown;
            treeViewSearch.PreviewMouseRightButtonDown += treeViewSearch_PreviewMouseRightButtonDown;
            #endregion
        }

        /// <summary>
        /// Renew and load saved searches from the server for the user
        /// </summary>
        public void LoadSavedSearches()
        {
            // Passes false, so the current selection is kept after the reload.
            LoadSavedSearches(false);
        }

        public void LoadSavedSearches(bool loadingAfterDeletingASearch)
        {
            //Pull fresh list from server for saved searches
            var savedSearch = SearchOptions[1] as AldenoSavedSearchesHeaderViewView;
            if (savedSearch != null)
            {
                // Pulls a fresh list from the server. After a deletion, selecting index 0 moves
                // the selection to the new-search node.
                savedSearch.LoadChildren();
                //Make sure we refresh to new search area after deleting a saved search
                if (loadingAfterDeletingASearch)
                    SearchOptions[0].IsSelected = true;
            }
        }

        public void SelectSavedSearchNode(string tPath)
        {
            var savedSearch = SearchOptions[1] as AldenoSavedSearchesHeaderViewView;
            // When ExpandToNode returns false for the path, the new-search node is selected
            // instead.
            if (!savedSearch.ExpandToNode(tPath))
                SearchOptions[0].IsSelected = true;
        }

        /// <summary>
        /// Sets the search results for the UX and forces the UX to load the file area to show the search results
        /// </summary>
        /// <param name="decorators"></param>
        public void SetNewSearchResults(List<AldenoDocModel> decorators)
        {
            // Finds the new-search node by comparing its localized display name. First throws if
            // no entry matches.
            var newSearchOption = SearchOptions.First(c => c.DisplayName == "UserControlSearchBrowserAreaNewSearch".GetStringFromResource());
            var newSearch = newSearchOption as AldenoNewSearchViewView;

            if (newSearch != null)
            {
                // Set here directly so SelectedNode points at the new-search node even if its
                // selection does not change. IsSelected is only set when it is false, so a node
                // that is already selected raises no selection change.
                this._selectedNode = newSearch;
                newSearch.SearchResults = decorators;
                if (!newSearchOption.IsSelected)
                    newSearchOption.IsSelected = true;

                if (SelectedItemChanged != null)
                    SelectedItemChanged(ClientLastActiveWorkArea.ndBasket);
                if (ActiveItemChanged != null)
                    ActiveItemChanged(ClientLastActiveWorkArea.ndBasket);
            }
        }

        /// <summary>
        /// Same flow as SetNewSearchResults, but for the given saved-search node; a null node
        /// leaves everything unchanged.
        /// </summary>
        public void SetSavedSearchResults(List<AldenoDocModel> decorators, AldenoSavedSearchViewView searchNode)
        {
            if (searchNode != null)
            {
                searchNode.SearchResults = decorators;
                if (!searchNode.IsSelected)
                    searchNode.IsSelected = true;

                if (SelectedItemChanged != null)
                    SelectedItemChanged(ClientLastActiveWorkArea.ndBasket);
                if (ActiveItemChanged != null)
                    ActiveItemChanged(ClientLastActiveWorkArea.ndBasket);
            }
        }

        #region Events
        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            if (GotFocusNotify != null)
                GotFocusNotify(ClientLastActiveWorkArea.ndBasket);
        }

        private void treeViewSearch_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _selectedNode = treeViewSearch.SelectedItem as IAldenoTreeViewContentLoadable;
            // A new-search node opens the editor that matches its decorator's SearchType. A saved
            // search always opens the advanced editor, and any other node does nothing.
            if ((_selectedNode) is AldenoNewSearchViewView && (_selectedNode) is AldenoNewSearchViewView)
            {
                var newSearchNode = (_selectedNode) as AldenoNewSearchViewView;
                if (newSearchNode.Decorator.SearchType == SearchTypes.AdvancedSearch)
                    aldenoCommands.ShowAdvancedSearch.Execute(newSearchNode.Decorator, this);
                else
                    aldenoCommands.LoadQuickSearch.Execute(newSearchNode.Decorator, this);
            }
            else if ((_selectedNode) is AldenoSavedSearchViewView)
                aldenoCommands.ShowAdvancedSearch.Execute((_selectedNode as AldenoSavedSearchViewView).Decorator, this);
        }

        /// <summary>
        /// If the tree already has a loadable selection, its search runs again. Otherwise index 0
        /// is selected.
        /// </summary>
        public void ReselectNode()
        {
            if (treeViewSearch.SelectedItem is IAldenoTreeViewContentLoadable)
                SelectNode();
            else
                SearchOptions[0].IsSelected = true;
        }

        private void treeViewSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is set by treeView_SelectedItemChanged. Example: clicking a different node
            // fires the selection change, which searches and sets the flag, and this handler then
            // only clears it. Clicking the node that is already selected fires no selection
            // change, so the flag is false and the search runs here.
            if (nodeAlreadySelected)
            {
                nodeAlreadySelected = false;
                return;
            }
            else
            {
                SelectNode();
            }
        }

        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //Added to indicate that we don't want to select the node twice.  The
            //MouseLeftButtonEvent is fired after the selection even if you didn't
            //select a different node
            this.nodeAlreadySelected = true;

            SelectNode();
        }

        private void SelectNode()
        {
            // Advanced-type new searches run PerformAdvancedSearch and every other new-search type
            // runs PerformQuickSearch. Saved searches always run the advanced command, and header
            // nodes run nothing.
            _selectedNode = treeViewSearch.SelectedItem as IAldenoTreeViewContentLoadable;
            if (_selectedNode is AldenoNewSearchViewView)
            {
                var node = (_selectedNode) as AldenoNewSearchViewView;
                if (node.Decorator.SearchType == SearchTypes.AdvancedSearch)
                    aldenoCommands.PerformAdvancedSearch.Execute(node.Decorator, this); // If this is execute, it will set the results to this node.
                else
                    aldenoCommands.PerformQuickSearch.Execute(node.Decorator, this);
            }
            else if (_selectedNode is AldenoSavedSearchViewView)
            {
                aldenoCommands.PerformAdvancedSearch.Execute((_selectedNode as AldenoSavedSearchViewView).Decorator, this);
            }
        }
        #endregion

        #region This is a hack to prevent the Search list appearing gray when it doesn't have the focus.  Now it appears the same either way.
        void treeViewSearch_PreviewKeyDown(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Keyboard focus headed for scrollbar chrome or for the saved-searches header is
            // marked handled, so the tree does not take it there.
            if (e.OriginalSource is Microsoft.Windows.Themes.ScrollChrome || (e.OriginalSource as FrameworkElement).DataContext is AldenoSavedSearchesHeaderViewView)
            {
                e.Handled = true;
            }
        }

        void treeViewSearch_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on a new or saved search node go through to the TreeView and clicks on the
            // scrollbar chrome go through to the scrollbar; every other click is swallowed here.
            if (!(e.OriginalSource is Microsoft.Windows.Themes.ScrollChrome)) 
            {
                // The cast assumes the click source is a FrameworkElement.
                var elemnt = e.OriginalSource as FrameworkElement;
                if (elemnt.DataContext is AldenoSavedSearchViewView || elemnt.DataContext is AldenoNewSearchViewView)
                {
                    return; // Comment out this line to disable showing the treeview as greyed out
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// A right-click on a search node goes to HandleButtonDown. The event is marked handled in
        /// every case, so the tree never processes right-clicks itself.
        /// </summary>
        void treeViewSearch_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is Microsoft.Windows.Themes.ScrollChrome))
            {
                var elemnt = e.OriginalSource as FrameworkElement;
                if (elemnt.DataContext is AldenoSavedSearchViewView || elemnt.DataContext is AldenoNewSearchViewView)
                {
                    HandleButtonDown(e);
                }
            }

            e.Handled = true;
        }

        private void HandleButtonDown(MouseButtonEventArgs e)
        {
            var clickedItem = (e.OriginalSource as FrameworkElement).DataContext as BasicTreeViewBase;
            if (clickedItem != null)
            {
                // Re-marking a selected node as selected changes nothing, so its search is run
                // directly. An unselected node is marked selected instead.
                if (clickedItem.IsSelected)
                {
                    SelectNode();
                }
                else
                {
                    clickedItem.IsSelected = true;
                }
            }
        }
        #endregion
    }
}
