/*
 * Connects an add-in to QuickBooks Desktop through the QBFC SDK and the SDK event callback.
 * QuickBooks calls QuickBooksEventHandler.inform with event XML. Data events for enabled item
 * types go to ItemHandlers, and menu events go to handlers that read the open window's item. Those
 * handlers fetch that item's XML through a short-lived QuickBooksDataAccess session and then send
 * it to the client or to QuickBooksService. QuickBooksService keeps a single static current item
 * and raises per-type events on the WPF dispatcher. QuickBooksItem subclasses carry the fetched
 * XML plus a file path and send both to the client.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using QBFC10Lib;
using weldeRel.Util;
using weldeRel.Install;
using System.Diagnostics;
using System.IO;
using QBSDKEVENTLib;
using System.Runtime.InteropServices;
using weldeRel.Classes.Util;

namespace miveRo
{
	/// <summary>
	/// Wraps one QBFC session: the constructor opens it, and Dispose ends it, so instances are
	/// meant for using blocks. Each Get method needs the session from StartSession to still be
	/// open.
	/// </summary>
	public class QuickBooksDataAccess : IDisposable
	{
		/// <summary>
		/// Passed as the major qbXML version of every request set; the minor version is always 0.
		/// </summary>
		private const int QUICKBOOKS_XML_VERSION = 8;
		
		private QBSessionManager session;

		public QuickBooksDataAccess()
		{
			StartSession();
		}
		
		/// <summary>
		/// Connects to the locally running desktop product with an empty application ID.
		/// BeginSession gets no company file name and mode omDontCare, so it does not request a
		/// specific file or open mode.
		/// </summary>
		public void StartSession()
		{
			// Create the session manager object
			session = new QBSessionManager();
			
			session.OpenConnection2("", "sybeLix", ENConnectionType.ctLocalQBD);
			
			session.BeginSession(null, ENOpenMode.omDontCare);
		}
		
		/// <summary>
		/// The session is ended before the connection is closed, the reverse of the order
		/// StartSession opened them in.
		/// </summary>
		public void CloseSession()
		{
			session.EndSession();
			session.CloseConnection();
		}
		
		public void Dispose()
		{
			CloseSession();
		}

		/// <summary>
		/// Filters the bill query by one transaction ID and also asks for line items and linked
		/// transactions, which the other queries here do not request. The return value is the full
		/// response set as XML, not just the bill element.
		/// </summary>
		public string GetBillById(string transactionId)
		{
			var msgs = session.CreateMsgSetRequest("US", QUICKBOOKS_XML_VERSION, 0);
			var billMsg = msgs.AppendBillQueryRq();
			billMsg.ORBillQuery.TxnIDList.Add(transactionId);
			billMsg.IncludeLineItems.SetValue(true);
			billMsg.IncludeLinkedTxns.SetValue(true);
			var rsXml = session.DoRequests(msgs);
			return rsXml.ToXMLString();
		}

		/// <summary>
		/// Transaction queries filter on TxnIDList; the field holding that filter differs by
		/// request type, here ORTxnQuery.
		/// </summary>
		public string GetPurchaseOrderById(string id)
		{
			var msgs = session.CreateMsgSetRequest("US", QUICKBOOKS_XML_VERSION, 0);
			var poMsg = msgs.AppendPurchaseOrderQueryRq();
			poMsg.ORTxnQuery.TxnIDList.Add(id);
			var rsXml = session.DoRequests(msgs);
			return rsXml.ToXMLString();
		}

		public string GetInvoiceById(string id)
		{
			var msgs = session.CreateMsgSetRequest("US", QUICKBOOKS_XML_VERSION, 0);
			var invMsg = msgs.AppendInvoiceQueryRq();
			invMsg.ORInvoiceQuery.TxnIDList.Add(id);
			var rsXml = session.DoRequests(msgs);
			return rsXml.ToXMLString();
		}

		public string GetSalesOrderById(string id)
		{
			var msgs = session.CreateMsgSetRequest("US", QUICKBOOKS_XML_VERSION, 0);
			var soMsg = msgs.AppendSalesOrderQueryRq();
			soMsg.ORTxnNoAccountQuery.TxnIDList.Add(id);
			var rsXml = session.DoRequests(msgs);
			return rsXml.ToXMLString();
		}
		
		public string GetReceivePaymentById(string id)
		{
			var msgs = session.CreateMsgSetRequest("US", QUICKBOOKS_XML_VERSION, 0);
			var rcpMsg = msgs.AppendReceivePaymentQueryRq();
			rcpMsg.ORTxnQuery.TxnIDList.Add(id);
			var rsXml = session.DoRequests(msgs);
			return rsXml.ToXMLString();
		}

		/// <summary>
		/// List records (vendors, customers, employees) filter on ListIDList instead of a
		/// transaction ID.
		/// </summary>
		public string GetVendorById(string id)
		{
			var msgs = session.CreateMsgSetRequest("US", QUICKBOOKS_XML_VERSION, 0);
			var vendorMsg = msgs.AppendVendorQueryRq();
			vendorMsg.ORVendorListQuery.ListIDList.Add(id);
			var rsXml = session.DoRequests(msgs);
			return rsXml.ToXMLString();
		}

		public string GetCustomerById(string id)
		{
			var msgs = session.CreateMsgSetRequest("US", QUICKBOOKS_XML_VERSION, 0);
			var custMsg = msgs.AppendCustomerQueryRq();
			custMsg.ORCustomerListQuery.ListIDList.Add(id);
			var rsXml = session.DoRequests(msgs);
			return rsXml.ToXMLString();
		}

		public string GetEmployeeById(string id)
		{
			var msgs = session.CreateMsgSetRequest("US", QUICKBOOKS_XML_VERSION, 0);
			var empMsg = msgs.AppendEmployeeQueryRq();
			empMsg.ORListQuery.ListIDList.Add(id);
			var rsXml = session.DoRequests(msgs);
			return rsXml.ToXMLString();
		}
	}

	/// <summary>
	/// Exposed to COM with a fixed GUID and no generated class interface, so the SDK event system
	/// reaches it only through IQBEventCallback.
	/// </summary>
	[Guid("2B954F40-B6DD-47DC-BB54-E8DE4951E783")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class QuickBooksEventHandler : IQBEventCallback
	{
		private const string HELP_URL = @"http://support.example/Forum/viewforum.php?f=62";

		/// <summary>
		/// Parsing happens outside the try, so malformed event XML throws back to the caller rather
		/// than showing the error box. An event that is neither a data event nor a menu event is
		/// ignored.
		/// </summary>
		public void inform(string eventXml)
		{
			var root = XElement.Parse(eventXml);
			try
			{
				if(IsDataEvent(root))
				{
					HandleDataEvent(root);
				}
				else if(IsMenuItemEvent(root))
				{
					HandleMenuItemEvent(root);
				}
			}
			catch(Exception ex)
			{
				DebugLogger.WriteExceptionWithComments(ex, "QuickBooks EventHandler error");
				MessageBox.Show("sybeLix QuickBooks Addin Error", "Error");
			}
		}

		/// <summary>
		/// Each child of the single DataEvent element picks a parser, but the whole DataEvent
		/// element is passed in, not the child. The parsers then use Single on its descendants, so
		/// each required element must occur exactly once under DataEvent.
		/// </summary>
		private void HandleDataEvent(XElement root)
		{
			var dataEvent = (from i in root.Descendants("DataEvent")
							select i).Single();
			foreach(var child in dataEvent.Nodes())
				switch(((XElement)child).Name.LocalName)
				{
				case "TxnEvent":
					ParseTransactionEvent(dataEvent);
					break;
				case "ListEvent":
					ParseListEvent(dataEvent);
					break;
				default:
					break;
				}
		}

		/// <summary>
		/// Dispatches on the menu item's EventTag text; unknown tags do nothing. "Link to
		/// Drawer/File" runs HandleUpdate, which sends the item's current XML along with its ID and
		/// type.
		/// </summary>
		private void HandleMenuItemEvent(XElement root)
		{
			var menuEvent = (from i in root.Descendants("EventTag")
							 select i).Single();
			switch(menuEvent.Value)
			{
			case "Go to Drawer":
				HandleGoToDrawer(root);
				break;
			case "Link to Drawer/File":
				HandleUpdate(root);
				break;
			case "Search Attached Documents":
				HandleSearch(root);
				break;
			case "Attach Additional Documents":
				HandleAttachDocuments(root);
				break;
			case "Settings":
				HandleSettings();
				break;
			case "Help":
				HandleHelp();
				break;
			default:
				break;
			}
		}

		private void HandleHelp()
		{
			try
			{
				System.Diagnostics.Process.Start(HELP_URL);
			}
			catch
			{
				MessageBox.Show("Unable to open help. Help manuals are located at " + HELP_URL, "Error");
			}
		}

		/// <summary>
		/// DetectInstall is called before InstallDir is read, and the executable is started from
		/// that directory. Any failure is logged and reported as a settings error.
		/// </summary>
		private void HandleSettings()
		{
			try
			{
				AldenoInstalls.Instance.Client.DetectInstall();
				Process.Start(Path.Combine(AldenoInstalls.Instance.Client.InstallDir, "jaldaRel.exe"));
			}
			catch(Exception ex)
			{
				DebugLogger.WriteException(ex);
				MessageBox.Show("Could not show settings window", "Error");
			}
		}
		
		/// <summary>
		/// Empty XML means either an exception while fetching or an item type with no query, since
		/// GetQuickBooksItem returns an empty string in both cases.
		/// </summary>
		private void HandleAttachDocuments(XElement root)
		{
			if(!IsValidQuickBooksItem(root))
				return;
			
			string id, itemType;
			ParseMenuItemEvent(root, out id, out itemType);
			var itemXml = GetQuickBooksItem(id, itemType);
			if(string.IsNullOrEmpty(itemXml))
			{
				MessageBox.Show("Could not retrieve QuickBooks data.", "Communication Error");
				return;
			}
			
			// Only the five transaction types are handed to QuickBooksService. The list types pass
			// IsValidQuickBooksItem, so they need their own message explaining that this feature
			// does not accept them.
			switch(itemType)
			{
			case "Bill":
				QuickBooksService.AddBill(id, itemXml);
				break;
			case "Invoice":
				QuickBooksService.AddInvoice(id, itemXml);
				break;
			case "PurchaseOrder":
				QuickBooksService.AddPurchaseOrder(id, itemXml);
				break;
			case "ReceivePayment":
				QuickBooksService.AddReceivePayment(id, itemXml);
				break;
			case "SalesOrder":
				QuickBooksService.AddSalesOrder(id, itemXml);
				break;
			case "Customer":
			case "Vendor":
			case "Employee":
				MessageBox.Show("Valid items for Attach Additional Documents are:\nBills, Invoices, Purchase Orders, Receive Payments, or Sales Orders.", "Invalid Item");
				break;
			default:
				break;
			}
		}

		private void HandleSearch(XElement root)
		{
			if(!IsValidQuickBooksItem(root))
				return;
			
			string id, itemType;
			ParseMenuItemEvent(root, out id, out itemType);
			var itemXml = GetQuickBooksItem(id, itemType);
			if(string.IsNullOrEmpty(itemXml))
			{
				MessageBox.Show("Could not retrieve QuickBooks data.", "Communication Error");
				return;
			}
			
			var success = SelnoToLauncher.LaunchClient(client => client.QuickBooksSearch(id, itemType, itemXml));
			if(!success)
				MessageBox.Show("A communication error occured with the sybeLix Client");
		}

		/// <summary>
		/// Sends only the item ID and does not query QuickBooks, so no session is opened.
		/// </summary>
		private void HandleGoToDrawer(XElement root)
		{
			if(!IsValidQuickBooksItem(root))
				return;
			
			string id, itemType;
			ParseMenuItemEvent(root, out id, out itemType);
			var success = SelnoToLauncher.LaunchClient(client => client.GoToQuickBooksItem(id));
			if(!success)
				MessageBox.Show("A communication error occured with the sybeLix Client");
		}

		private void HandleLink(XElement root)
		{
			if(!IsValidQuickBooksItem(root))
				return;
			
			string id, itemType;
			ParseMenuItemEvent(root, out id, out itemType);
			var success = SelnoToLauncher.LaunchClient(client => client.QuickBooksLinkItem(id));
			if(!success)
				MessageBox.Show("A communication error occured with the sybeLix Client");
		}

		/// <summary>
		/// Like HandleSearch, it fetches the current XML first, so the client gets the item's
		/// current state along with its ID and type.
		/// </summary>
		private void HandleUpdate(XElement root)
		{
			if(!IsValidQuickBooksItem(root))
				return;
			
			string id, itemType;
			ParseMenuItemEvent(root, out id, out itemType);
			var itemXml = GetQuickBooksItem(id, itemType);
			if(string.IsNullOrEmpty(itemXml))
			{
				MessageBox.Show("Could not retrieve QuickBooks data.", "Communication Error");
				return;
			}
			
			var success = SelnoToLauncher.LaunchClient(client => client.QuickBooksUpdateItem(id, itemType, itemXml));
			if(!success)
				MessageBox.Show("A communication error occured with the sybeLix Client");
		}

		/// <summary>
		/// Opens and disposes a new session for each call. It returns an empty string for unlisted
		/// types or when any exception occurs, and it logs the exception with a hint about running
		/// QuickBooks as administrator.
		/// </summary>
		private string GetQuickBooksItem(string itemId, string itemType)
		{
			var itemXml = string.Empty;
			try
			{
				using(var qbAccess = new QuickBooksDataAccess())
				{
					switch(itemType)
					{
						case "Bill":
							itemXml = qbAccess.GetBillById(itemId);
							break;
						case "Invoice":
							itemXml = qbAccess.GetInvoiceById(itemId);
							break;
						case "PurchaseOrder":
							itemXml = qbAccess.GetPurchaseOrderById(itemId);
							break;
						case "ReceivePayment":
							itemXml = qbAccess.GetReceivePaymentById(itemId);
							break;
						case "SalesOrder":
							itemXml = qbAccess.GetSalesOrderById(itemId);
							break;
						case "Customer":
							itemXml = qbAccess.GetCustomerById(itemId);
							break;
						case "Employee":
							itemXml = qbAccess.GetEmployeeById(itemId);
							break;
						case "Vendor":
							itemXml = qbAccess.GetVendorById(itemId);
							break;
						default:
							break;
					}
				}
			}
			catch(Exception ex)
			{
				DebugLogger.WriteExceptionWithComments(ex, "This usually happens when QuickBooks is running as admin. Try running as normal user.");
			}
			
			return itemXml;
		}
		
		/// <summary>
		/// Reads the item from the single CurrentWindow element: TxnID and TxnType when a TxnType
		/// descendant exists, otherwise ListID and ListType. Any failure, such as no or several
		/// CurrentWindow elements or a missing child, sets both outputs to null.
		/// </summary>
		private void ParseMenuItemEvent(XElement root, out string itemId, out string itemType)
		{
			try
			{
				var currentWindow = root.Descendants("CurrentWindow").Select(i => i).Single();
				if(IsTransaction(currentWindow))
				{
					itemId = currentWindow.Element("TxnID").Value;
					itemType = currentWindow.Element("TxnType").Value;
				}
				else
				{
					itemId = currentWindow.Element("ListID").Value;
					itemType = currentWindow.Element("ListType").Value;
				}
			}
			catch
			{
				itemId = null;
				itemType = null;
			}
		}

		/// <summary>
		/// Any TxnType descendant marks the element as a transaction; everything else is treated as
		/// a list item.
		/// </summary>
		private bool IsTransaction(XElement eventXml)
		{
			return eventXml.Descendants("TxnType").Select(i => i).Any();
		}

		private bool IsDataEvent(XElement eventXml)
		{
			return eventXml.Descendants("DataEvent").Select(i => i).Any();
		}

		private bool IsMenuItemEvent(XElement eventXml)
		{
			return eventXml.Descendants("UIExtensionEvent").Select(i => i).Any();
		}
		
		/// <summary>
		/// Shows the explanation message itself when the check fails, so callers only need to
		/// return. Parsing errors are swallowed and count as invalid, so a missing CurrentWindow
		/// also produces the message.
		/// </summary>
		private bool IsValidQuickBooksItem(XElement root)
		{
			var isValidType = false;
			var itemType = string.Empty;
			try
			{
				var currentWindow = (from i in root.Descendants("CurrentWindow")
									 select i).Single();
				if(IsTransaction(currentWindow))
					itemType = currentWindow.Element("TxnType").Value;
				else
					itemType = currentWindow.Element("ListType").Value;
				
				if(itemType == "Customer" ||
				   itemType == "Vendor" ||
				   itemType == "Employee" ||
				   itemType == "Bill" ||
				   itemType == "Invoice" ||
				   itemType == "PurchaseOrder" ||
				   itemType == "ReceivePayment" ||
				   itemType == "SalesOrder")
				{
					isValidType = true;
				}
				else
				{
					isValidType = false;
				}
			}
			catch { }
			
			if(!isValidType)
			{
				MessageBox.Show("One of the following items must be opened to use this feature: Customers, Employees, Vendors, Bills, Invoices, Purchase Orders, Receive Payments, Sales Orders", "Unknown QuickBooks Item");
			}
			
			return isValidType;
		}

		/// <summary>
		/// Creates a new QuickBooksSettings on each call, so the flag reflects the settings at the
		/// time of the event. Unknown types return false and are therefore dropped.
		/// </summary>
		private bool IsNotifyEnabled(string itemType)
		{
			var notifyEnabled = false;
			var settings = new QuickBooksSettings();
			switch(itemType)
			{
				case "Bill":
					notifyEnabled = settings.NotifyBill;
					break;	
				case "PurchaseOrder":
					notifyEnabled = settings.NotifyPurchaseOrder;
					break;	
				case "Invoice":
					notifyEnabled = settings.NotifyInvoice;
					break;
				case "SalesOrder":
					notifyEnabled = settings.NotifySalesOrder;
					break;
				case "ReceivePayment":
					notifyEnabled = settings.NotifyReceivePayment;
					break;			
				case "Customer":
					notifyEnabled = settings.NotifyCustomer;
					break;
				case "Vendor":
					notifyEnabled = settings.NotifyVendor;
					break;
				case "Employee":
					notifyEnabled = settings.NotifyEmployee;
					break;
				default:
					break;
			}
			return notifyEnabled;
		}
		
		/// <summary>
		/// Reads the list type, operation and ID before checking the notify setting, so a missing
		/// or duplicated element throws even when notifications are off. Only Customer, Vendor and
		/// Employee are dispatched.
		/// </summary>
		public void ParseListEvent(XElement root)
		{
			var listType = (from i in root.Descendants("ListEventType")
							 select i).Single().Value;
			var listOp = (from i in root.Descendants("ListEventOperation")
							 select i).Single().Value;
			var listId = (from i in root.Descendants("ListID")
							 select i).Single().Value;
			
			if(!IsNotifyEnabled(listType))
				return;
			
			switch(listType)
			{
				case "Customer":
					ItemHandlers.HandleCustomerEvent(listId);
					break;
				case "Vendor":
					ItemHandlers.HandleVendorEvent(listId);
					break;
				case "Employee":
					ItemHandlers.HandleEmployeeEvent(listId);
					break;
				default:
					break;
			}
		}
		
		/// <summary>
		/// For example, TxnEventType "Bill" with NotifyBill enabled calls HandleBillAddEvent with
		/// the TxnID. The operation value is read but does not affect the dispatch, so both adds
		/// and other operations are handled the same way.
		/// </summary>
		public void ParseTransactionEvent(XElement root)
		{
			var txnType = (from i in root.Descendants("TxnEventType")
							 select i).Single().Value;
			var txnOp = (from i in root.Descendants("TxnEventOperation")
							 select i).Single().Value;
			var txnId = (from i in root.Descendants("TxnID")
							 select i).Single().Value;
			
			if(!IsNotifyEnabled(txnType))
				return;
			
			switch(txnType)
			{
				case "Bill":
					ItemHandlers.HandleBillAddEvent(txnId);
					break;
				case "PurchaseOrder":
					ItemHandlers.HandlePurchaseOrderAddEvent(txnId);
					break;
				case "Invoice":
					ItemHandlers.HandleInvoiceEvent(txnId);
					break;
				case "SalesOrder":
					ItemHandlers.HandleSalesOrderEvent(txnId);
					break;
				case "ReceivePayment":
					ItemHandlers.HandleReceivePaymentEvent(txnId);
					break;
				default:
					break;
			}
		}
	}
	
	/// <summary>
	/// Holds a single process-wide current item, which is replaced on each Add call. Each item type
	/// has a public Action field that the UI assigns to receive that item's XML.
	/// </summary>
	public class QuickBooksService
	{
		private static QuickBooksItem currentItem;
		public static QuickBooksItem CurrentItem
		{
			get { return currentItem; }
		}

		public static Action<string> BillEvent;
		public static void AddBill(string billId, string billXml)
		{
			currentItem = new Bill() { id = billId, billXml = billXml };
			// currentItem is set synchronously, but the event runs later on the WPF dispatcher
			// thread. The delegate field is read only when the posted action runs, so a handler
			// assigned after AddBill returns will still be called.
			Application.Current.Dispatcher.BeginInvoke(new Action(() => BillEvent.Invoke(billXml)));
		}
		
		public static Action<string> PurchaseOrderEvent;
		public static void AddPurchaseOrder(string purchaseOrderId, string purchaseOrderXml)
		{
			currentItem = new PurchaseOrder() { id = purchaseOrderId, purchaseOrderXml = purchaseOrderXml };
			Application.Current.Dispatcher.BeginInvoke(new Action(() => PurchaseOrderEvent.Invoke(purchaseOrderXml)));
		}

		public static Action<string> InvoiceEvent;
		public static void AddInvoice(string invoiceId, string invoiceXml)
		{
			currentItem = new Invoice() { id = invoiceId, invoiceXml = invoiceXml };
			Application.Current.Dispatcher.BeginInvoke(new Action(() => InvoiceEvent.Invoke(invoiceXml)));
		}

		public static Action<string> SalesOrderEvent;
		public static void AddSalesOrder(string salesOrderId, string salesOrderXml)
		{
			currentItem = new SalesOrder() { id = salesOrderId, salesOrderXml = salesOrderXml };
			Application.Current.Dispatcher.BeginInvoke(new Action(() => SalesOrderEvent.Invoke(salesOrderXml)));
		}

		public static Action<string> ReceivePaymentEvent;
		public static void AddReceivePayment(string receivePaymentId, string receivePaymentXml)
		{
			currentItem = new ReceivePayment() { id = receivePaymentId, receivePaymentXml = receivePaymentXml };
			Application.Current.Dispatcher.BeginInvoke(new Action(() => ReceivePaymentEvent.Invoke(receivePaymentXml)));
		}
	}

	/// <summary>
	/// filePath is not set by QuickBooksService; it must be assigned before SendToALDENO is
	/// called.
	/// </summary>
	public abstract class QuickBooksItem
	{
		public string filePath;
		public string id;
		public abstract bool SendToALDENO();
		public abstract string GetItemXml();
		public abstract string TypeName { get; }
	}

	/// <summary>
	/// Holds the bill XML fetched by QuickBooksService.AddBill and sends it with filePath to the
	/// client. It returns LaunchClient's success flag.
	/// </summary>
	public class Bill : QuickBooksItem
	{
		public string billXml;

		public override bool SendToALDENO()
		{
			return SelnoToLauncher.LaunchClient(client => client.StoreQuickBooksBill(filePath, billXml));
		}

		public override string GetItemXml()
		{
			return billXml;
		}

		/// <summary>
		/// Matches the "Bill" type string used in the event and menu switches.
		/// </summary>
		public override string TypeName {
			get { return "Bill"; }
		}
	}

	public class PurchaseOrder : QuickBooksItem
	{
		/// <summary>
		/// Set by QuickBooksService.AddPurchaseOrder and sent unchanged with filePath by
		/// SendToALDENO.
		/// </summary>
		public string purchaseOrderXml;

		public override bool SendToALDENO()
		{
			return SelnoToLauncher.LaunchClient(client => client.StoreQuickBooksPurchaseOrder(filePath, purchaseOrderXml));
		}

		public override string GetItemXml()
		{
			return purchaseOrderXml;
		}

		public override string TypeName {
			get { return "PurchaseOrder"; }
		}
	}
}
