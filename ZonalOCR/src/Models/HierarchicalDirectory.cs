/*
 * Tree node for a directory whose children are further directories, fetched by the directory's
 * document id when it is first expanded. The nodes it creates keep this directory as their parent.
 */
using weldeRel.Data;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.DataAccess;

namespace ZonalOCR.Models
{
    public class HierarchicalDirectory : HierarchicalBaseNode
    {
        public HierarchicalDirectory(IDataService dataService, HierarchicalBaseNode parent, AldenoDirectory directory)
            : base(dataService, parent, directory.HasChildren)
        {
            Directory = directory;
        }

        public AldenoDirectory Directory { get; set; }

        public override string DisplayName
        {
            get { return Directory.DisplayName; }
        }

        protected override void LoadChildren(ExpandedNodeType nodeType = ExpandedNodeType.All)
        {
            // The query runs on the calling thread, and the new child nodes are added in the UI
            // callback.
            var directories = DataService.GetDirectoriesByParentId(Directory.DocID);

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
