/*
 * Tree node for a drawer whose children are directories, fetched by the drawer's document id when
 * it is first expanded. The nodes it creates keep this drawer as their parent.
 */
using weldeRel.Data;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.DataAccess;

namespace ZonalOCR.Models
{
    public class HierarchicalDrawer : HierarchicalBaseNode
    {
        public HierarchicalDrawer(IDataService dataService, HierarchicalBaseNode parent, AldenoDrawer drawer)
            : base(dataService, parent, drawer.HasChildren)
        {
            Drawer = drawer;
        }

        public AldenoDrawer Drawer { get; set; }

        public override string DisplayName
        {
            get { return Drawer.DisplayName; }
        }

        protected override void LoadChildren(ExpandedNodeType nodeType = ExpandedNodeType.All)
        {
            // The query runs on the calling thread, and the new directory nodes are added in the
            // UI callback.
            var directories = DataService.GetDirectoriesByParentId(Drawer.DocID);

            DispatcherHelper.CheckBeginInvokeOnUI(() => //To make ObservableCollection work, has to be in CheckBeginInvokeOnUI
            {
                foreach (var directory in directories)
                {
                    children.Add(new HierarchicalDirectory(DataService, this, directory));
                }
            });
        }
    }
}
