/*
 * Tree node for a cabinet whose children are drawers, fetched by cabinet id the first time the
 * node is expanded. The nodes it creates keep this cabinet as their parent.
 */
using weldeRel.Data;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.DataAccess;

namespace ZonalOCR.Models
{
    public class HierarchicalCabinet: HierarchicalBaseNode
    {
        /// <summary>
        /// With this constructor the parent is null, so ExpandNode stops recursing at this cabinet.
        /// </summary>
        public HierarchicalCabinet(IDataService dataService, AldenoCabinet cabinet, bool expand = false)
            : base(dataService, null, cabinet.HasChildren)
        {
            Cabinet = cabinet;
        }

        public HierarchicalCabinet(IDataService dataService, HierarchicalBaseNode parent, AldenoCabinet cabinet, bool expand = false)
            : base(dataService, parent, cabinet.HasChildren)
        {
            Cabinet = cabinet;
        }

        public AldenoCabinet Cabinet { get; set; }

        public override string DisplayName
        {
            get { return Cabinet.Name; }
        }

        protected override void LoadChildren(ExpandedNodeType nodeType = ExpandedNodeType.All)
        {
            // The drawers are fetched on the calling thread, and only the node creation is
            // marshalled to the UI thread.
            var drawers = DataService.GetDrawersByCabinetId(Cabinet.CabinetID);

            DispatcherHelper.CheckBeginInvokeOnUI(() => //To make ObservableCollection work, has to be in CheckBeginInvokeOnUI
            {
                foreach (var drawer in drawers)
                {
                    children.Add(new HierarchicalDrawer(DataService, this, drawer));
                }
            });
        }
    }
}
