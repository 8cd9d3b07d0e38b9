/*
 * Holds an advanced-search model and its result list so they can be shown as a leaf node in the
 * tree. The constructor creates the search model and flags it as brand new. Assigning
 * SearchResults raises a change notification, and the content grid reads the results through
 * FilesAndDirectories. The identity members return -1 or null, and Refresh does nothing.
 */
namespace weldeRel.GUI
    {
    using System;
    using System.Collections.Generic;

    using Data;

    /// <summary>
    /// Tree node that holds the results of a new advanced search. It has no children, no server
    /// identity (IDs are -1) and takes no drops.
    /// </summary>
    public class AldenoNewSearchViewView : BasicTreeViewBase, IAldenoTreeViewContentLoadable, IRefreshable, IContentGridDisplayLoadable
    {
        private AldenoSearchModel decorator;
        private List<AldenoDocModel> _searchResults;
        public AldenoNewSearchViewView(string dName)
            : base(dName)
        {
            decorator = new AldenoSearchModel(SearchTypes.Advanced);
            // Marks the search as not yet run.
            decorator.BrandNewSearch = true;
        }

        public AldenoSearchModel Decorator {
            get { return decorator; }
            // Replaces the model without raising any change notification, unlike SearchResults.
            set
            {
                decorator = value;
            }
        }

        public List<AldenoDocModel> SearchResults {
            get { return _searchResults; }
            // Notification fires only when a different list reference is assigned. Adding to or
            // removing from the current list raises nothing, so listeners see changes only when a
            // new list is assigned.
            set { if (_searchResults != value) { _searchResults = value; Changed("SearchResults"); } }
        }

        public AldenoFileModel FileToSelect { get; set; }

        public override bool HasChildren => false;

        public override string ToString()
        {
            return base.ToString();
        }

        public override bool AllowDrop => false;

        protected override void Changed(string propertyName)
        {
            base.Changed(propertyName);
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override string FullPath => base.FullPath;

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns false for every folder, so this node is never treated as a descendant of a
        /// template folder.
        /// </summary>
        public override bool IsAncestor(AldenoTemplateFolderTreeViewView folder)
        {
            return false;
        }

        public Action PostRefreshAction { get; set; }
        #region IAldenoTreeViewContentLoadable Members


        public long DocID => -1;

        #endregion

        #region IContentLoadable Members


        public DocModelBase Doc => null;

        #endregion

        #region ITreeViewContentLoadable Members

        public long CabID => -1;

        /// <summary>
        /// Reads always return null and assignments are discarded, so setting a parent has no
        /// effect.
        /// </summary>
        public IAldenoTreeViewContentLoadable Parent { get => null; set { } }

        #endregion

        #region ITreeViewContentLoadable Members

        /// <summary>
        /// Has no body, so a refresh request leaves the current results and the search model
        /// unchanged.
        /// </summary>
        public void Refresh()
        {
        }

        #endregion

        #region IComparable Members

        public long GetID()
        {
            return -1;
        }

        #endregion

        #region IRefreshable Members

        #endregion

        #region IContentGridDisplayLoadable Members

        /// <summary>
        /// Returns an empty list before any search has run, so the grid never receives null.
        /// </summary>
        public List<AldenoDocModel> FilesAndDirectories => _searchResults ?? new List<AldenoDocModel>();
        #endregion
    }
}
