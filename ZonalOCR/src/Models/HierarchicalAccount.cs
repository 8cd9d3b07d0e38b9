/*
 * Wraps an account as the parentless root of a lazily loaded tree. The base class adds a
 * placeholder child when the account has children. The first call to ExpandNode removes that
 * placeholder and calls LoadChildren, which fills the tree with cabinets, drawers and folders
 * depending on the requested node type.
 */
using System.Linq;
using GalaSoft.MvvmLight.Threading;
using BusinessLogic.Account;
using ZonalOCR.DataAccess;

namespace ZonalOCR.Models
{
    public class HierarchicalAccount: HierarchicalBaseNode
    {
        public HierarchicalAccount(IDataService dataService, AldenoAccount account, bool expand = false)
            : base(dataService, null, account.HasChildren)
        {
            Account = account;
        }

        public AldenoAccount Account { get; set; }

        public override string DisplayName
        {
            get { return Account.Name; }
        }

        protected override void LoadChildren(ExpandedNodeType nodeType = ExpandedNodeType.All)
        {
            // The account's direct children are fetched on the calling thread before the UI
            // callback is queued, so only the adding of nodes runs on the UI thread; the drawer
            // and folder loaders each filter their own kind out of this one list.
            var nonCabinetChildren = DataService.GetAllNodesByParentId(Account.Id).ToList();

            DispatcherHelper.CheckBeginInvokeOnUI(() =>   //To make ObservableCollection work, has to be in CheckBeginInvokeOnUI
            {
                // All loads cabinets first, then drawers, then folders, so the children appear in
                // that order; any other value adds nothing.
                switch (nodeType)
                {
                    case ExpandedNodeType.Cabinet:
                        // Unlike drawers and folders, cabinets come from a separate data service
                        // call made inside the UI callback.
                        LoadCabinets(Account.Id);
                        break;
                    case ExpandedNodeType.Drawer:
                        LoadDrawers(nonCabinetChildren);
                        break;
                    case ExpandedNodeType.Folder:
                        LoadFolders(nonCabinetChildren);
                        break;
                    case ExpandedNodeType.All:
                        LoadCabinets(Account.Id);
                        LoadDrawers(nonCabinetChildren);
                        LoadFolders(nonCabinetChildren);
                        break;
                    default:
                        break;
                }
            });
        }
    }
}
