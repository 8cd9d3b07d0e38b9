/*
 * Lists the actions that can be requested through the API. StoreFile is 1 and each later member
 * takes the next integer, so StoreFileWithProfileData is 19. Inserting or reordering members
 * shifts the numbers of every member after that point, and 0 is not a defined value.
 */
using System.Net.Sockets;
using System.ServiceModel;
using selnoTo.Teldarix;
using selnoTo.Teldarix.Discovery;

namespace selnoTo.WCF
{
    public enum AldenoApiAction
    {
        StoreFile = 1,
        OpenFile,
        LogIn,
        NewWindow,
        GoToLocation,
        PerformSearch,
        StoreQuickBooksBill,
        StoreQuickBooksPurchaseOrder,
        StoreQuickBooksInvoice,
        StoreQuickBooksSalesOrder,
        StoreQuickBooksReceivePayment,
        StoreQuickBooksCustomer,
        StoreQuickBooksEmployee,
        StoreQuickBooksVendor,
        QuickBooksLinkItem,
        QuickBooksUpdateItem,
        QuickBooksSearch,
        QuickBooksGoToDrawer,
        StoreFileWithProfileData
    }
}
