/*
 * Lets the user pick one of four record kinds (customer, vendor, purchase order or sales order),
 * enter its id and download it through Connection. The combo box shows the matching input panel,
 * and the download button sends the request to that kind's Get method. The Get method checks the
 * input, shows a status and starts a background task. If the record is found, the task fetches a
 * named profile template from the server, fills it from the record, and queues SaveProfileAndClose
 * on the UI thread. That method stamps DocId, saves, hands the profile to Item and raises
 * CloseOutAction(true). Connection, DocId and Item must be set by the host before a download.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Windows.Media;
using weldeRel;
using weldeRel.Ext;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.GUI;
using weldeRel.Util;
using weldeRel.Classes.Integrations.Fishbowl;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlFishbowlGetData : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Written on the background task when a record is found, then read on the UI thread by
        /// SaveProfileAndClose.
        /// </summary>
        public AldenoProfile Profile { get; private set; }
        /// <summary>
        /// Copied into the profile's DocID just before it is saved.
        /// </summary>
        public Int64 DocId { get; set; }
        /// <summary>
        /// Used only inside the background methods' try blocks, so any failure here, including a
        /// missing connection, surfaces as the generic communication error.
        /// </summary>
        public FishbowlConnection Connection { get; set; }
        /// <summary>
        /// Receives the saved profile and is told to reload from it; left untouched when the save
        /// fails.
        /// </summary>
        public IProfileEditable Item { get; set; }

        public UserControlFishbowlGetData()
        {
            InitializeComponent();
            cbSelectedItem.SelectionChanged += new SelectionChangedEventHandler(cbSelectedItem_SelectionChanged);

            // Puts the cursor in the customer id box when the control is created.
            Keyboard.Focus(tbCustomerId);
        }

        /// <summary>
        /// Selection is matched by reference against the four named combo items. The matching panel
        /// is shown, the other three are hidden, and focus moves to that panel's input box. Any
        /// other selection changes nothing.
        /// </summary>
        void cbSelectedItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(cbSelectedItem.SelectedItem == itemCustomer)
            {
                spCustomer.Visibility = Visibility.Visible;
                spVendor.Visibility = Visibility.Hidden;
                spPurchaseOrder.Visibility = Visibility.Hidden;
                spSalesOrder.Visibility = Visibility.Hidden;

                Keyboard.Focus(tbCustomerId);
            }

            if(cbSelectedItem.SelectedItem == itemVendor)
            {
                spVendor.Visibility = Visibility.Visible;
                spCustomer.Visibility = Visibility.Hidden;
                spPurchaseOrder.Visibility = Visibility.Hidden;
                spSalesOrder.Visibility = Visibility.Hidden;

                Keyboard.Focus(tbVendorId);
            }

            if(cbSelectedItem.SelectedItem == itemPurchaseOrder)
            {
                spPurchaseOrder.Visibility = Visibility.Visible;
                spCustomer.Visibility = Visibility.Hidden;
                spVendor.Visibility = Visibility.Hidden;
                spSalesOrder.Visibility = Visibility.Hidden;

                Keyboard.Focus(tbPurchaseOrder);
            }

            if(cbSelectedItem.SelectedItem == itemSalesOrder)
            {
                spSalesOrder.Visibility = Visibility.Visible;
                spCustomer.Visibility = Visibility.Hidden;
                spVendor.Visibility = Visibility.Hidden;
                spPurchaseOrder.Visibility = Visibility.Hidden;

                Keyboard.Focus(tbSalesOrder);
            }
        }

        #region Control States

        private void ClearMessages()
        {
            waitDialog.Visibility = Visibility.Hidden;
            pgbWaitStatus.Visibility = Visibility.Hidden;
            tbMessage.Text = "";
            tbMessage.Visibility = Visibility.Hidden;
        }

        private void ShowWaitDialog(String message)
        {
            txtWaitStatus.Text = message;
            waitDialog.Visibility = Visibility.Visible;
            pgbWaitStatus.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Leaves the wait overlay as it is. Used both for validation prompts and for the
        /// "Downloading data..." status in three of the Get methods.
        /// </summary>
        private void ShowMessage(String message)
        {
            tbMessage.Foreground = Brushes.Blue;
            tbMessage.Text = message;
            tbMessage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Every failure from the background methods and from the save ends up here.
        /// </summary>
        private void ShowErrorMessage(String message)
        {
            waitDialog.Visibility = Visibility.Hidden;
            tbMessage.Foreground = Brushes.Red;
            tbMessage.Text = message;
            tbMessage.Visibility = Visibility.Visible;
        }

        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOut(false);
        }

        /// <summary>
        /// Raised with no arguments. What happens next, such as showing the login form again, is up
        /// to the host.
        /// </summary>
        public event Action ChangeLogin;
        private void btnChangeLogin_Click(object sender, RoutedEventArgs e)
        {
            if(ChangeLogin != null) ChangeLogin();
        }

        /// <summary>
        /// Uses the same reference comparison as the selection handler. If nothing matches, no
        /// request is made.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            if(cbSelectedItem.SelectedItem == itemCustomer)
            {
                GetCustomer();
            }

            if(cbSelectedItem.SelectedItem == itemVendor)
            {
                GetVendor();
            }

            if(cbSelectedItem.SelectedItem == itemPurchaseOrder)
            {
                GetPurchaseOrder();
            }

            if(cbSelectedItem.SelectedItem == itemSalesOrder)
            {
                GetSalesOrder();
            }
        }

        private void GetCustomer()
        {
            // Only an empty box is rejected. Whitespace-only text is sent as the id.
            if(tbCustomerId.Text.Length == 0)
            {
                ShowMessage("Please enter a customer Id");
                return;
            }

            ShowWaitDialog("Downloading data...");

            // The text is copied on the UI thread because the background task may not read WPF
            // controls.
            String customerName = tbCustomerId.Text;

            // The task is not awaited or stored. Its outcome reaches the UI only through the
            // Dispatcher calls inside the Thread_ method.
            Task.Factory.StartNew(() =>
            {
                Thread_GetCustomer(customerName);
            });
        }

        /// <summary>
        /// Same pattern as GetCustomer, but the status is shown through ShowMessage instead of the
        /// wait overlay.
        /// </summary>
        private void GetVendor()
        {
            if(tbVendorId.Text.Length == 0)
            {
                ShowMessage("Please enter a vendor Id");
                return;
            }

            ShowMessage("Downloading data...");

            String vendorId = tbVendorId.Text;

            Task.Factory.StartNew(() =>
            {
                Thread_GetVendor(vendorId);
            });

        }

        private void GetSalesOrder()
        {
            if(tbSalesOrder.Text.Length == 0)
            {
                ShowMessage("Please enter a sales order Id");
                return;
            }

            ShowMessage("Downloading data...");

            String salesOrderId = tbSalesOrder.Text;

            Task.Factory.StartNew(() =>
            {
                Thread_GetSalesOrder(salesOrderId);
            });

        }

        /// <summary>
        /// Needs both a purchase order id and a location, checked in that order. With both boxes
        /// empty, only the id prompt is shown.
        /// </summary>
        private void GetPurchaseOrder()
        {
            if(tbPurchaseOrder.Text.Length == 0)
            {
                ShowMessage("Please enter a purchase order Id");
                return;
            }

            if(tbLocation.Text.Length == 0)
            {
                ShowMessage("Please enter a location");
                return;
            }

            ShowMessage("Downloading data...");

            String location = tbLocation.Text;
            String purchaseOrderId = tbPurchaseOrder.Text;

            Task.Factory.StartNew(() =>
            {
                Thread_GetPurchaseOrder(location, purchaseOrderId);
            });

        }

        /// <summary>
        /// Runs on a thread-pool thread. A null lookup result becomes "Customer not found".
        /// Otherwise the "FishbowlCustomer" template is fetched, filled from the record, and the
        /// save is queued on the UI thread. Any exception is logged and reported as a communication
        /// error.
        /// </summary>
        private void Thread_GetCustomer(String customerName)
        {
            try {
                Customer customer = Connection.GetCustomer(customerName);
                if (customer != null) {
                    Profile = GetProfile("FishbowlCustomer");
                    customer.FillProfile(Profile);
                    // BeginInvoke is needed because SaveProfileAndClose touches controls and Item,
                    // which belong to the UI thread. The call is queued, and this thread returns
                    // without waiting.
                    this.Dispatcher.BeginInvoke(new Action(() => SaveProfileAndClose()));
                }
                else {
                    this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Customer not found")));
                }
            }
            catch (Exception ex) {
                DebugLogger.WriteException(ex);
                this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Communication Error. Please try again.")));
            }
        }

        /// <summary>
        /// Same flow as Thread_GetCustomer, using the "FishbowlVendor" template.
        /// </summary>
        private void Thread_GetVendor(String vendorId)
        {
            try {
                Vendor vendor = Connection.GetVendor(vendorId);
                if (vendor != null) {
                    Profile = GetProfile("FishbowlVendor");
                    vendor.FillProfile(Profile);
                    this.Dispatcher.BeginInvoke(new Action(() => SaveProfileAndClose()));
                }
                else {
                    this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Vendor not found")));
                }
            }
            catch (Exception ex) {
                DebugLogger.WriteException(ex);
                this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Communication Error. Please try again.")));
            }
        }

        /// <summary>
        /// Same flow as Thread_GetCustomer, using the "FishbowlSalesOrder" template.
        /// </summary>
        private void Thread_GetSalesOrder(String salesOrderId)
        {
            try {
                SalesOrder salesOrder = Connection.GetSalesOrder(salesOrderId);
                if (salesOrder != null) {
                    Profile = GetProfile("FishbowlSalesOrder");
                    salesOrder.FillProfile(Profile);
                    this.Dispatcher.BeginInvoke(new Action(() => SaveProfileAndClose()));
                }
                else {
                    this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("SalesOrder not found.")));
                }
            }
            catch (Exception ex) {
                DebugLogger.WriteException(ex);
                this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Communication Error. Please try again.")));
            }
        }

        /// <summary>
        /// Same flow as Thread_GetCustomer, using the "FishbowlPurchaseOrder" template. The
        /// location and id are passed to the lookup in that order.
        /// </summary>
        private void Thread_GetPurchaseOrder(String location, String purchaseOrderId)
        {
            try {
                PurchaseOrder purchaseOrder = Connection.GetPurchaseOrder(location, purchaseOrderId);
                if (purchaseOrder != null) {
                    Profile = GetProfile("FishbowlPurchaseOrder");
                    purchaseOrder.FillProfile(Profile);
                    this.Dispatcher.BeginInvoke(new Action(() => SaveProfileAndClose()));
                }
                else {
                    this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("PurchaseOrder not found")));
                }
            }
            catch (Exception ex) {
                DebugLogger.WriteException(ex);
                this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Communication Error. Please try again.")));
            }
        }

        /// <summary>
        /// Runs on the UI thread. DocID is set before saving so that the stored profile carries it.
        /// Item is updated only after a successful save. Item.LoadProfileData(true) runs before
        /// CloseOut, so the item is already refreshed when the host handles the close.
        /// </summary>
        private void SaveProfileAndClose()
        {
            Profile.DocID = DocId;
            // If the server rejects the save, an error is shown and the item and panel are left
            // as they are.
            if(!SaveProfile(Profile))
            {
                ShowErrorMessage("Communication Error. Please try again.");
                return;
            }
            Item.Profile = Profile;
            Item.LoadProfileData(true);
            CloseOut(true);
        }

        #region Backend Functions

        /// <summary>
        /// Opens a fresh server client for each call, and the using block disposes it. Any
        /// exception from the request is swallowed and null is returned.
        /// </summary>
        private AldenoProfile GetProfile(String profileName)
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.DocGetFishbowlProfile(profileName);
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Returns true only when DocSaveProfileData returns without throwing. Any exception
        /// becomes false, and its details are not logged.
        /// </summary>
        private Boolean SaveProfile(AldenoProfile profile)
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    client.DocSaveProfileData(profile);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        #endregion

        #region IClosableInPageControl Members

        /// <summary>
        /// Raised with true after a successful save and with false on cancel.
        /// </summary>
        public event Action<Boolean> CloseOutAction;

        public System.Windows.Window CurentWindow {get;set;}

        /// <summary>
        /// Read from the resource key. Assignments are ignored.
        /// </summary>
        public String Title
        {
            get
            {
                return StringExt.GetStringFromResource("FishbowlDownloadWindow");
            }
            set { }
        }

        /// <summary>
        /// Does nothing when no one has subscribed.
        /// </summary>
        private void CloseOut(Boolean result)
        {
            if(CloseOutAction != null) CloseOutAction(result);
        }
        #endregion
    }
}
