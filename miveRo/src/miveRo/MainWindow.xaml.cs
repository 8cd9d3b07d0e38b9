/*
 * Shows a summary of one transaction pushed through QuickBooksService events and lets the user
 * attach a file, start the scanner, or hand the item to the document client. Each event handler
 * resets the buttons, refills two parallel label and value panels from the event's XML, then shows
 * the window. The button handlers all act on the shared static QuickBooksService.CurrentItem, and
 * browsing stores the chosen path on it, which a later send reads. Closing only hides the window;
 * it truly closes when a watched qbw32 process exits while the window is hidden.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using weldeRel.Classes.Util;
using weldeRel.Util;
using System.IO;
using System.Diagnostics;

namespace miveRo {
    // Interaction logic for MainWindow.xaml
    public partial class MainWindow : Window {
        private const string HELP_URL = "http://support.example/forum/viewforum.php?f=62";
        QuickBooksSettings quickBooksSettings = new QuickBooksSettings();

        public MainWindow() {
            InitializeComponent();

            // These are static events with instance handlers, so QuickBooksService keeps this
            // window reachable for as long as the subscriptions remain.
            QuickBooksService.BillEvent += BillEvent;
            QuickBooksService.PurchaseOrderEvent += PurchaseOrderEvent;
            QuickBooksService.InvoiceEvent += InvoiceEvent;
            QuickBooksService.SalesOrderEvent += SalesOrderEvent;
            QuickBooksService.ReceivePaymentEvent += ReceivePaymentEvent;
            
            SetQuickBooksExitEvent();
        }

        /// <summary>
        /// Only qbw32 processes already running when the window is built are watched; one started
        /// later gets no Exited handler. The session check skips copies running in other logon
        /// sessions.
        /// </summary>
        private void SetQuickBooksExitEvent() {
            // Get quickbooks process
            Process[] qbWin32 = Process.GetProcessesByName("qbw32");
            Process currentProcess = Process.GetCurrentProcess();

            foreach (var qb in qbWin32) {
                // Check that we are started by the same session
                if (qb.SessionId == currentProcess.SessionId && !qb.HasExited) {
                    // Set exiting event handler
                    qb.EnableRaisingEvents = true;
                    // EnableRaisingEvents must be true, otherwise Exited is never raised.
                    qb.Exited += QuickBooks_Exited;
                }
            }
        }

        /// <summary>
        /// Exited is raised on a thread-pool thread, so window access is marshalled onto the UI
        /// thread through the Dispatcher.
        /// </summary>
        private void QuickBooks_Exited(object sender, EventArgs e) {
            this.Dispatcher.BeginInvoke(new Action(() => {
                // A visible window is left open. Window_Closing is detached first because it
                // cancels every close; without that, Close would merely hide the window again.
                if (this.Visibility != Visibility.Visible) {
                    this.Closing -= new System.ComponentModel.CancelEventHandler(this.Window_Closing);
                    this.Close();
                }
            }));
        }

        /// <summary>
        /// ResetUI runs before filling in the new item so the previous item's file preview and
        /// enabled Send button do not carry over.
        /// </summary>
        private void BillEvent(string billXml) {
            ResetUI();
            DisplayBill(billXml);
            this.Show();
        }

        private void PurchaseOrderEvent(string purchaseOrderXml) {
            ResetUI();
            DisplayPurchaseOrder(purchaseOrderXml);
            this.Show();
        }

        private void InvoiceEvent(string invoiceXml) {
            ResetUI();
            DisplayInvoice(invoiceXml);
            this.Show();
        }

        private void SalesOrderEvent(string salesOrderXml) {
            ResetUI();
            DisplaySalesOrder(salesOrderXml);
            this.Show();
        }

        private void ReceivePaymentEvent(string receivePaymentXml) {
            ResetUI();
            DisplayReceivePayment(receivePaymentXml);
            this.Show();
        }

        /// <summary>
        /// Single throws when the XML has zero or several SalesOrderRet elements, or XElement.Parse
        /// throws on bad XML; the empty catch then leaves the panels cleared. A missing field such
        /// as PONumber does not throw; it adds a row with an empty value.
        /// </summary>
        private void DisplaySalesOrder(string salesOrderXml) {
            ClearItemAttributes();

            try {
                XElement root = XElement.Parse(salesOrderXml);
                // Descendants searches at any depth, so the SalesOrderRet element may sit inside
                // response wrapper elements.
                var query = from i in root.Descendants("SalesOrderRet")
                            select i;
                XElement salesOrder = query.Single();
                AddItemAttribute("Customer:", ParseXmlElement(salesOrder, "CustomerRef", "FullName"));
                AddItemAttribute("Sales Order#:", ParseXmlElement(salesOrder, "RefNumber"));
                AddItemAttribute("PO Number#:", ParseXmlElement(salesOrder, "PONumber"));
                AddItemAttribute("Amount:", ParseXmlElement(salesOrder, "TotalAmount"));
            }
            catch {
            }
        }

        /// <summary>
        /// Same steps as DisplaySalesOrder, for an InvoiceRet element; no amount row is added.
        /// </summary>
        private void DisplayInvoice(string invoiceXml) {
            ClearItemAttributes();

            try {
                XElement root = XElement.Parse(invoiceXml);
                var query = from i in root.Descendants("InvoiceRet")
                            select i;
                XElement invoice = query.Single();
                AddItemAttribute("Customer:", ParseXmlElement(invoice, "CustomerRef", "FullName"));
                AddItemAttribute("Invoice #:", ParseXmlElement(invoice, "RefNumber"));
                AddItemAttribute("PO #:", ParseXmlElement(invoice, "PONumber"));
            }
            catch {
            }
        }

        private void DisplayBill(string billXml) {
            ClearItemAttributes();

            try {
                XElement root = XElement.Parse(billXml);
                var query = from i in root.Descendants("BillRet")
                            select i;
                XElement bill = query.Single();
                AddItemAttribute("Vendor:", ParseXmlElement(bill, "VendorRef", "FullName"));
                AddItemAttribute("Ref. Number:", ParseXmlElement(bill, "RefNumber"));
                AddItemAttribute("Amount Due:", ParseXmlElement(bill, "AmountDue"));
            }
            catch {
            }
        }

        private void DisplayPurchaseOrder(string purchaseOrderXml) {
            ClearItemAttributes();

            try {
                XElement root = XElement.Parse(purchaseOrderXml);
                var query = from i in root.Descendants("PurchaseOrderRet")
                            select i;
                XElement purchaseOrder = query.Single();
                AddItemAttribute("Vendor:", ParseXmlElement(purchaseOrder, "VendorRef", "FullName"));
                AddItemAttribute("Purchase Order #:", ParseXmlElement(purchaseOrder, "RefNumber"));
                AddItemAttribute("Total Amount:", ParseXmlElement(purchaseOrder, "TotalAmount"));
            }
            catch {
            }
        }

        private void DisplayReceivePayment(string receivePaymentXml) {
            ClearItemAttributes();

            try {
                XElement root = XElement.Parse(receivePaymentXml);
                var query = from i in root.Descendants("ReceivePaymentRet")
                            select i;
                var receivePayment = query.Single();
                AddItemAttribute("Customer:", ParseXmlElement(receivePayment, "CustomerRef", "FullName"));
                AddItemAttribute("Ref. Number:", ParseXmlElement(receivePayment, "RefNumber"));
                AddItemAttribute("Total Amount:", ParseXmlElement(receivePayment, "TotalAmount"));
            }
            catch {
            }

        }

        /// <summary>
        /// Names and values go into two separate panels, so rows line up only because every call
        /// adds exactly one child to each panel in the same order. The styles are read from this
        /// window's Resources; a missing key gives a null Style and the default look.
        /// </summary>
        private void AddItemAttribute(string itemName, string value) {
            TextBlock attributeName = new TextBlock();
            attributeName.Text = itemName;
            attributeName.Style = this.Resources["ItemNameText"] as Style;

            TextBlock attributeValue = new TextBlock();
            attributeValue.Text = value;
            attributeValue.Style = this.Resources["ItemValueText"] as Style;

            spnlItems.Children.Add(attributeName);
            spnlItemValues.Children.Add(attributeValue);
        }

        // Parse an Xml Element.  Returns the value as string, returns empty string if not found
        private string ParseXmlElement(XElement root, string elementName) {
            // Element looks only at direct children, and Value joins all text beneath the element.
            var element = root.Element(elementName);
            if (element != null) {
                return element.Value;
            }

            return string.Empty;
        }

        // Parse a nested Xml Element.  Returns the value as string, returns empty string if not found
        private string ParseXmlElement(XElement root, string parentElementName, string childElementName) {
            // For <CustomerRef><FullName>Acme</FullName></CustomerRef>, asking for "CustomerRef"
            // and "FullName" returns "Acme"; a missing parent or child returns an empty string.
            var element = root.Element(parentElementName);
            if (element != null) {
                XElement childElement = element.Element(childElementName);
                if (childElement != null) {
                    return childElement.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Both panels are cleared together so the label and value rows stay in step.
        /// </summary>
        private void ClearItemAttributes() {
            spnlItems.Children.Clear();
            spnlItemValues.Children.Clear();
        }

        private void ShowDocumentIcon(string file) {
            try {
                // The icon image is picked from the file's extension alone.
                string strImage = weldeRel.GUI.ImageNameDoc.GetDocImageUrl(System.IO.Path.GetExtension(file));

                Image imgResult = new Image();
                BitmapImage bmpSrc = new BitmapImage();
                bmpSrc.BeginInit();
                bmpSrc.UriSource = new Uri(strImage, UriKind.Relative);
                bmpSrc.EndInit();
                // The icon is forced to 48 by 48. An exception before the box is made visible
                // leaves it hidden, as ResetUI left it.
                this.imgDocIcon.Width = 48;
                this.imgDocIcon.Height = 48;
                imgDocIcon.Source = bmpSrc;
                this.imagePreviewBox.Visibility = Visibility.Visible;

                this.tbFileName.Text = System.IO.Path.GetFileName(file);
            }
            catch {
            }
        }

        private void HideDocumentIcon() {
            this.imagePreviewBox.Visibility = Visibility.Collapsed;
            this.tbFileName.Text = "";
        }

        /// <summary>
        /// Prepares for a fresh item: no preview, browse and scan enabled, Send disabled until a
        /// file is chosen.
        /// </summary>
        private void ResetUI() {
            HideDocumentIcon();
            EnableButtons();
            DisableSendToAldeno();
        }

        /// <summary>
        /// Called only after a file is picked in btnBrowseFiles_Click, so Send is enabled only once
        /// the current item has a filePath. The arrow image and text colour signal the active
        /// state.
        /// </summary>
        private void EnableSendToAldeno() {
            Image imgResult = new Image();
            BitmapImage bmpSrc = new BitmapImage();
            bmpSrc.BeginInit();
            bmpSrc.UriSource = new Uri("/miveRo;component/Images/greenArrow.png", UriKind.Relative);
            bmpSrc.EndInit();
            imgArrow.Source = bmpSrc;
            tbSendToAldeno.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(56, 100, 135));
            btnSend.IsEnabled = true;
        }

        private void DisableSendToAldeno() {
            Image imgResult = new Image();
            BitmapImage bmpSrc = new BitmapImage();
            bmpSrc.BeginInit();
            bmpSrc.UriSource = new Uri("/miveRo;component/Images/grayArrow.png", UriKind.Relative);
            bmpSrc.EndInit();
            imgArrow.Source = bmpSrc;
            tbSendToAldeno.Foreground = System.Windows.Media.Brushes.Gray;
            btnSend.IsEnabled = false;
        }

        private void DisableButtons() {
            btnBrowseAldeno.IsEnabled = false;
            btnScan.IsEnabled = false;
            btnBrowseFiles.IsEnabled = false;
            btnSend.IsEnabled = false;
        }

        /// <summary>
        /// btnSend is left out on purpose; only EnableSendToAldeno enables it, keeping Send tied to
        /// a chosen file.
        /// </summary>
        private void EnableButtons() {
            btnBrowseAldeno.IsEnabled = true;
            btnScan.IsEnabled = true;
            btnBrowseFiles.IsEnabled = true;
        }

        private void btnSend_Click(object sender, RoutedEventArgs e) {

            if (QuickBooksService.CurrentItem == null) {
                MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("NoQuickBooksItemAvailable"), "");
                return;
            }

            // The buttons are disabled before the call so a second click cannot start another
            // send. After a failure they stay disabled until ResetUI runs for the next event.
            this.DisableSendToAldeno();
            this.DisableButtons();
            // SendToALDENO reads the filePath stored on the item by btnBrowseFiles_Click.
            bool success = QuickBooksService.CurrentItem.SendToALDENO();

            if (success == false) {
                MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("CommunicationErrorOccured"));
                return;
            }

            this.Hide();
        }

        private void btnBrowseFiles_Click(object sender, RoutedEventArgs e) {
            if (QuickBooksService.CurrentItem == null) {
                MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("NoQuickBooksItemAvailable"), "");
                return;
            }

            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as no selection.
            if (openFileDialog.ShowDialog() == true) {
                // The chosen path is stored on the current item, and SendToALDENO later reads it from
                // there.
                QuickBooksService.CurrentItem.filePath = openFileDialog.FileName;
                ShowDocumentIcon(openFileDialog.FileName);
                this.EnableSendToAldeno();
            }
        }

        private void btnScan_Click(object sender, RoutedEventArgs e) {

            if (QuickBooksService.CurrentItem == null) {
                MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("NoQuickBooksItemAvailable"), "");
                return;
            }

            // Detect efp installs
            weldeRel.Install.AldenoInstalls.Instance.Client.DetectInstall();

            // The item goes to the scanner through a file with a fixed name: line one is TypeName,
            // then the item's XML. Each scan overwrites the previous file.
            string tempFile = Path.Combine(weldeRel.Ext.DirectoryExt.GetEFileCabinetDataDir(), "quickBooksData.txt");

            try {
                // The using block closes the writer, flushing the file, before the scanner process
                // is started.
                using (StreamWriter outfile = new StreamWriter(tempFile)) {
                    outfile.WriteLine(QuickBooksService.CurrentItem.TypeName);
                    outfile.WriteLine(QuickBooksService.CurrentItem.GetItemXml());
                }

                // Start the client program.
                Process.Start(weldeRel.Install.AldenoInstalls.Instance.Scanner.InstallDir + "\\eFileScanner.exe");
                this.Hide();
            }
            catch (Exception ex) {
                weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "QuickBooks: Start Scanner failed.");
                MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("FailedToStartScanner"), weldeRel.Ext.StringExt.GetStringFromResource("Error"));
            }
        }

        private void btnBrowseAldeno_Click(object sender, RoutedEventArgs e) {

            if (QuickBooksService.CurrentItem == null) {
                MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("NoQuickBooksItemAvailable"), "");
                return;
            }
            var success = false;
            try {
                success = SelnoToLauncher.LaunchClient(client =>
                {
                    // Only the id, type name and XML are sent; no file path is involved.
                    client.QuickBooksUpdateItem(QuickBooksService.CurrentItem.id, QuickBooksService.CurrentItem.TypeName, QuickBooksService.CurrentItem.GetItemXml());
                });
            }
            catch (Exception e1) {
                // An exception is logged and treated like a false result from LaunchClient, so
                // both show the same error and keep the window open.
                DebugLogger.WriteException(e1);
                success = false;
            }

            if (success) {
                this.Hide();
            }
            else {
                MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("CommunicationErrorOccured"), weldeRel.Ext.StringExt.GetStringFromResource("Error"));
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // DragMove must be called while the left mouse button is down, which this handler
            // ensures, and lets the window be moved by dragging that element.
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            this.Hide();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e) {
            try {
                // On .NET Framework, Process.Start with a URL opens it in the default handler; if
                // that fails, the message includes the address so the user can open it by hand.
                Process.Start(HELP_URL);
            }
            catch {
                MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("UnableToOpenHelp") + HELP_URL, "Error");
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Cancelling every close keeps this window and its event subscriptions alive for later
            // items; QuickBooks_Exited is the one path that detaches this handler before closing.
            e.Cancel = true;
            this.Hide();
        }
    }
}
