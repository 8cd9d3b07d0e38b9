/*
 * Stands in as the child of an unloaded tree node, giving it an expander and a localized caption.
 * It reports -1 for its ids, no document, no children, and empty image and path. Its load methods
 * and FindNode do nothing, so searches and loads pass over it, and owners recognise it by type
 * through HasDummyChild.
 */
namespace weldeRel.GUI
    {
    using Data;

    using Ext;

    public class DummyTreeViewView : AldenoDrawerTreeViewView
    {
        private string _displayName;
        public DummyTreeViewView()
            : base(new AldenoDrawerModel(new AldenoDrawer()), false)
        {
            // The caption comes from the resources, so the placeholder text follows the user's
            // language.
            DisplayName = ResourceUtility.RetrieveResource("DummyTreeViewViewDisplayName");
        }

        public override void LoadContentFromServer(bool isGoToLocation)
        { }
        public override DocModelBase Doc
        {
            get { return null; }
        }

        public override long CabID
        {
            get { return -1; }
        }

        public override bool HasChildren
        {
            get { return false; }
        }

        public override long DocID
        {
            get { return -1; }
        }

        protected override void LoadChildren()
        {
        }
        public override TreeViewViewBase FindNode(long docID)
        {
            // Returning null keeps a parent's FindNode walk going past the placeholder.
            return null;
        }
        public override bool HasDummyChild
        {
            get
            {
                return false;
            }
        }
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                // A change notice is raised only when the text actually changes.
                if (_displayName != value)
                {
                    _displayName = value;
                    Changed("DisplayName");
                }
            }
        }
        public override string ImageUri
        {
            get
            {
                // An empty image path shows the placeholder with no icon.
                return "";
            }
        }
        public override string FullPath
        {
            get
            {
                return string.Empty;
            }
        }
    }
}
