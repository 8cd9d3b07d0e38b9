namespace weldeRel.GUI
{
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// A folder in a folder template: a name and the folders below it.
    /// </summary>
    public class AldenoTemplateFolderTreeViewView : BasicTreeViewBase
    {
        public AldenoTemplateFolderTreeViewView(string dName)
            : base(dName)
        {
            ChildNodes = new ObservableCollection<BasicTreeViewBase>();
        }

        public ObservableCollection<BasicTreeViewBase> ChildNodes { get; private set; }

        public override bool HasChildren => ChildNodes.Count > 0;

        /// <summary>
        /// A deep copy: the child nodes are copied too and point at the copy as their parent.
        /// </summary>
        public override object Clone()
        {
            var copy = (AldenoTemplateFolderTreeViewView)base.Clone();
            copy.ChildNodes = new ObservableCollection<BasicTreeViewBase>(ChildNodes.Select(c =>
            {
                var cc = (BasicTreeViewBase)c.Clone();
                cc.Parent = copy;
                return cc;
            }));
            return copy;
        }
    }
}
