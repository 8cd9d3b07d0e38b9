/*
 * Defines the base of a lazily loaded tree that a view can bind to. Each node holds an observable
 * child list, a parent link and expansion and selection flags that raise PropertyChanged. A node
 * built with hasChildren gets one shared placeholder child, so it shows as expandable before
 * anything is fetched. ExpandNode marks the node and all its ancestors as expanded, then replaces
 * the placeholder with real children through the subclass's LoadChildren. The protected Load
 * helpers add cabinet, drawer and directory nodes that keep this node as their parent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using weldeRel.Data;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.DataAccess;

namespace ZonalOCR.Models
{
    public class HierarchicalBaseNode : INotifyPropertyChanged
    {
        /// <summary>
        /// One sentinel shared by every node; IsDummyChildren compares against this exact instance.
        /// It is built with the private constructor, so its own child list and data service stay
        /// null.
        /// </summary>
        private static readonly HierarchicalBaseNode dummyChild = new HierarchicalBaseNode();

        protected ObservableCollection<HierarchicalBaseNode> children;
        private bool isExpanded;
        private bool isSelected;

        public HierarchicalBaseNode(IDataService dataService, HierarchicalBaseNode parent, bool hasChildren)
        {
            DataService = dataService;
            Parent = parent;
            children = new ObservableCollection<HierarchicalBaseNode>();
            if (hasChildren)
            {
                // This placeholder is the only thing that makes the node look expandable until
                // ExpandNode loads it.
                children.Add(dummyChild);
            }
        }

        private HierarchicalBaseNode()
        {
        }

        public ObservableCollection<HierarchicalBaseNode> Children
        {
            get { return children; }
        }

        public HierarchicalBaseNode Parent { get; set; }

        /// <summary>
        /// Setting this only changes the flag and notifies; it loads no children, which only
        /// ExpandNode does.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Example: expanding a directory under a drawer under a cabinet expands the directory,
        /// then recurses to the drawer and cabinet with the same nodeType. Each node loads its
        /// children only if it still holds the placeholder.
        /// </summary>
        public void ExpandNode(ExpandedNodeType nodeType = ExpandedNodeType.All)
        {
            if (!isExpanded)
            {
                isExpanded = true;
                NotifyPropertyChanged("IsExpanded");
            }

            if (isExpanded && Parent != null)
            {
                Parent.ExpandNode(nodeType);
            }

            // Loading happens once, because the placeholder is gone after the first expansion; a
            // node that never had the placeholder never loads here.
            if (isExpanded && IsDummyChildren)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => //To make ObservableCollection work, has to be in CheckBeginInvokeOnUI
                {
                    // The removal is queued to the UI thread, and LoadChildren queues its
                    // additions the same way, so the placeholder is removed before the real
                    // children are added.
                    children.Remove(dummyChild);
                });

                LoadChildren(nodeType);
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsDummyChildren
        {
            get
            {
                // True only when the single child is the sentinel; an empty list, or one with real
                // children, gives false.
                return children.Count == 1 && children[0] == dummyChild;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                return "";
            }
        }

        protected IDataService DataService { get; set; }

        protected virtual void LoadChildren(ExpandedNodeType nodeType)
        {
        }

        /// <summary>
        /// Adds directly to the observable collection, so it must run on the UI thread, as the
        /// account node's callback does.
        /// </summary>
        protected void LoadCabinets(long accountId)
        {
            var cabinets = DataService.GetAvailableCabinets(accountId);
            foreach (var cabinet in cabinets)
            {
                children.Add(new HierarchicalCabinet(DataService, this, cabinet));
            }
        }

        protected void LoadDrawers(List<weldeRel.Data.AldenoDoc> allChildren)
        {
            var drawers = allChildren.Where(c => c is AldenoDrawer).ToList();
            foreach (AldenoDrawer drawer in drawers)
            {
                children.Add(new HierarchicalDrawer(DataService, this, drawer as AldenoDrawer));
            }
        }

        protected void LoadFolders(List<weldeRel.Data.AldenoDoc> allChildren)
        {
            // Drawers are excluded here so that an item matching both types is listed once, as a
            // drawer, by LoadDrawers.
            var folders = allChildren.Where(c => c is AldenoDirectory && !(c is AldenoDrawer)).ToList();
            foreach (AldenoDirectory folder in folders)
            {
                children.Add(new HierarchicalDirectory(DataService, this, folder as AldenoDirectory));
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the event to a local means that a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}
