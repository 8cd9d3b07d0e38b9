namespace weldeRel.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Data;

    /// <summary>
    /// A search the user saved, as a node of the search browser. SearchResults holds what the
    /// last run of it found.
    /// </summary>
    public class AldenoSavedSearchViewView : BasicTreeViewBase, IContentGridDisplayLoadable
    {
        private List<AldenoDocModel> _searchResults;

        public AldenoSavedSearchViewView(AldenoSearchModel decorator)
            : base(decorator.Search.SearchName)
        {
            Decorator = decorator;
        }

        public AldenoSearchModel Decorator { get; set; }

        public List<AldenoDocModel> SearchResults
        {
            get { return _searchResults; }
            set { if (_searchResults != value) { _searchResults = value; Changed("SearchResults"); } }
        }

        public List<AldenoDocModel> FilesAndDirectories => _searchResults ?? new List<AldenoDocModel>();

        public override bool AllowDrop => false;
    }

    /// <summary>
    /// The "saved searches" node of the search browser; its children are the user's saved
    /// searches, read from the server by LoadChildren.
    /// </summary>
    public class AldenoSavedSearchesHeaderViewView : BasicTreeViewBase
    {
        public AldenoSavedSearchesHeaderViewView(string dName)
            : base(dName)
        {
            Children = new ObservableCollection<AldenoSavedSearchViewView>();
        }

        public ObservableCollection<AldenoSavedSearchViewView> Children { get; private set; }

        public override bool HasChildren => Children.Count > 0;

        public override bool AllowDrop => false;

        /// <summary>
        /// Reads the saved searches again, in name order.
        /// </summary>
        public void LoadChildren()
        {
            List<AldenoSearch> searches = GuiServer.Call("AldenoSavedSearchesHeaderViewView", c => c.UserGetSearches(), null);
            if (searches == null)
                return;
            Children.Clear();
            foreach (AldenoSearch search in searches.OrderBy(s => s.SearchName, StringComparer.CurrentCultureIgnoreCase))
                Children.Add(new AldenoSavedSearchViewView(new AldenoSearchModel(search, SearchTypes.Advanced)) { Parent = this });
            Changed("HasChildren");
        }

        /// <summary>
        /// Selects the saved search at path (its name, or this node's name and its name joined by
        /// '\'). False when there is none.
        /// </summary>
        public bool ExpandToNode(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            string name = path.StartsWith(DisplayName + "\\", StringComparison.OrdinalIgnoreCase) ? path.Substring(DisplayName.Length + 1) : path;
            AldenoSavedSearchViewView node = Children.FirstOrDefault(c => string.Equals(c.DisplayName, name, StringComparison.OrdinalIgnoreCase));
            if (node == null)
                return false;
            IsExpanded = true;
            node.IsSelected = true;
            return true;
        }
    }
}
