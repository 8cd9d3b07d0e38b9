/*
 * Static handlers that run when QuickBooks reports a change to a record: each opens a
 * QuickBooksDataAccess session, fetches that record's XML by its ID, and passes it on while the
 * session is still open. Transactions (bills, invoices, purchase orders, received payments, sales
 * orders) go to QuickBooksService, which records the current item and raises its event. Customers,
 * employees and vendors go straight to the client through SelnoToLauncher.LaunchClient. Every
 * failure is written to DebugLogger and shown to the user in a message box; nothing is rethrown.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Util;
using System.Windows;
using weldeRel.Classes.Util;

namespace miveRo
{
	class ItemHandlers
	{
		/// <summary>
		/// The using block ends the session even when AddBill throws, and an exception from AddBill
		/// itself lands in the same catch, so it is also reported as a retrieval error.
		/// </summary>
		public static void HandleBillAddEvent(string billId)
		{
			try
			{
				using(var qbAccess = new QuickBooksDataAccess())
				{
					var billXml = qbAccess.GetBillById(billId);
					QuickBooksService.AddBill(billId, billXml);
				}
			}
			catch(Exception ex)
			{
				DebugLogger.WriteException(ex);
				MessageBox.Show("Could not retrieve QuickBooks data.", "Communication Error");
			}
		}

		/// <summary>
		/// Parses a bill response and returns the ListID of its VendorRef. Single throws unless
		/// exactly one VendorRef exists anywhere in the document, and a VendorRef without a ListID
		/// child throws NullReferenceException.
		/// </summary>
		public static string ExtractVendorIdFromBill(string billXml)
		{
			var id = (from i in XElement.Parse(billXml).Descendants("VendorRef")
					  select i).Single();
			return id.Element("ListID").Value;
		}

		/// <summary>
		/// The success flag merges two failure paths into one message: LaunchClient returning
		/// false, or an exception while querying or sending. The customer XML is captured by the
		/// lambda, so it reaches the client unchanged.
		/// </summary>
		public static void HandleCustomerEvent(string customerId)
		{
			var success = true;
			try
			{
				using(var qbAccess = new QuickBooksDataAccess())
				{
					var customerXml = qbAccess.GetCustomerById(customerId);
					success = SelnoToLauncher.LaunchClient(client => client.StoreQuickBooksCustomer(customerId, customerXml));
				}
			}
			catch(Exception ex)
			{
				success = false;
				DebugLogger.WriteException(ex);
			}

			if(!success)
				MessageBox.Show("A communication error occured with the sybeLix Client");
		}

		/// <summary>
		/// Same flow as HandleCustomerEvent, but for employees: one error message for either a
		/// false result or an exception.
		/// </summary>
		public static void HandleEmployeeEvent(string employeeId)
		{
			var success = true;
			try
			{
				using (var qbAccess = new QuickBooksDataAccess())
				{
					var employeeXml = qbAccess.GetEmployeeById(employeeId);
					success = SelnoToLauncher.LaunchClient(client => client.StoreQuickBooksEmployee(employeeId, employeeXml));
				}
			}
			catch (Exception ex)
			{
				success = false;
				DebugLogger.WriteException(ex);
			}

			if(!success)
				MessageBox.Show("A communication error occured with the sybeLix Client");
		}

		/// <summary>
		/// Same pattern as HandleBillAddEvent: the record is fetched and handed to
		/// QuickBooksService inside one try, so any failure shows the same retrieval error.
		/// </summary>
		public static void HandleInvoiceEvent(string invoiceId)
		{
			try
			{
				using(var qbAccess = new QuickBooksDataAccess())
				{
					var invoiceXml = qbAccess.GetInvoiceById(invoiceId);
					QuickBooksService.AddInvoice(invoiceId, invoiceXml);
				}
			}
			catch(Exception ex)
			{
				DebugLogger.WriteException(ex);
				MessageBox.Show("Could not retrieve QuickBooks data.", "Communication Error");
			}
		}
		
		public static void HandlePurchaseOrderAddEvent(string purchaseOrderId)
		{
			try
			{
				using(var qbAccess = new QuickBooksDataAccess())
				{
					var purchaseOrderXml = qbAccess.GetPurchaseOrderById(purchaseOrderId);
					QuickBooksService.AddPurchaseOrder(purchaseOrderId, purchaseOrderXml);
				}
			}
			catch(Exception ex)
			{
				DebugLogger.WriteException(ex);
				MessageBox.Show("Could not retrieve QuickBooks data.", "Communication Error");
			}
		}

		public static void HandleReceivePaymentEvent(string receivePaymentId)
		{
			try
			{
				using(var qbAccess = new QuickBooksDataAccess())
				{
					var receivePaymentXml = qbAccess.GetReceivePaymentById(receivePaymentId);
					QuickBooksService.AddReceivePayment(receivePaymentId, receivePaymentXml);
				}
			}
			catch(Exception ex)
			{
				DebugLogger.WriteException(ex);
				MessageBox.Show("Could not retrieve QuickBooks data.", "Communication Error");
			}
		}
		
		public static void HandleSalesOrderEvent(string salesOrderId)
		{
			try
			{
				using(var qbAccess = new QuickBooksDataAccess())
				{
					var salesOrderXml = qbAccess.GetSalesOrderById(salesOrderId);
					QuickBooksService.AddSalesOrder(salesOrderId, salesOrderXml);
				}
			}
			catch(Exception ex)
			{
				DebugLogger.WriteException(ex);
				MessageBox.Show("Could not retrieve QuickBooks data.", "Communication Error");
			}
		}

		/// <summary>
		/// Same flow as HandleCustomerEvent, for vendors.
		/// </summary>
		public static void HandleVendorEvent(string vendorId)
		{
			var success = true;
			try
			{
				using(var qbAccess = new QuickBooksDataAccess())
				{
					var vendorXml = qbAccess.GetVendorById(vendorId);
					success = SelnoToLauncher.LaunchClient(client => client.StoreQuickBooksVendor(vendorId, vendorXml));
				}
			}
			catch(Exception ex)
			{
				success = false;
				DebugLogger.WriteException(ex);
			}

			if(!success)
				MessageBox.Show("A communication error occured with the sybeLix Client");
		}
	}
}
