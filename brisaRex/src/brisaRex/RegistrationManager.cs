/*
 * Registers and unregisters the current add-in with Windows COM and with QuickBooks. Register
 * first writes HKCR\CLSID\{classGUID}\LocalServer32 pointing at the add-in executable in the
 * client install directory. It then opens a QuickBooks connection and adds a data-event
 * subscription, whose XML is built by hand, followed by a UI-extension subscription that adds menu
 * items, built through QBFC. Unregister reverses this: it deletes the CLSID key tree, then deletes
 * the Data and UIExtension subscriptions. Every request uses qbXML 8.0 and assemblyGUID as
 * subscriber ID, and failures are logged and returned as false.
 */
using Microsoft.Win32;
using QBFC10Lib;
using QBXMLRP2Lib;
using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using weldeRel.Classes.Util;
using weldeRel.Ext;
using weldeRel.Install;
using weldeRel.Util;

namespace brisaRex
{
    public class RegistrationManager
    {
        /// <summary>
        /// Same name the legacy uninstaller uses; passed to OpenConnection and sent as AppName in
        /// both COM callback blocks.
        /// </summary>
        public const string appName = "sybeLix";
        /// <summary>
        /// Subscriber ID carried by every add and delete request in this class.
        /// </summary>
        public const string assemblyGUID = "{E44B3DB6-7E28-42A7-AB62-F874EF2682B5}";
        /// <summary>
        /// Used three ways: as the registry key Register writes, as the CLSID in both COM callback
        /// blocks, and as the key tree Unregister deletes.
        /// </summary>
        public const string classGUID = "{2B954F40-B6DD-47DC-BB54-E8DE4951E783}";
        public const string appId = "miveRo";

        /// <summary>
        /// The two forms must agree. The string goes into the hand-built qbxml processing
        /// instruction and the int into the QBFC message sets; the const int converts implicitly to
        /// the short parameter because it is a constant within range.
        /// </summary>
        public const string QUICKBOOKS_XML_VERSION_STRING = "8.0";
        public const int QUICKBOOKS_XML_VERSION = 8;

        /// <summary>
        /// Executable in the install directory that the LocalServer32 default value points to.
        /// </summary>
        public const string ADDIN_EXE_NAME = "miveRo.exe";

        /// <summary>
        /// Returns true only when HKCR\CLSID\{classGUID}\LocalServer32 opens. A missing key, or any
        /// exception while opening it, gives false.
        /// </summary>
        public static bool IsRegistered()
        {
            try
            {
                using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + classGUID + @"\LocalServer32"))
                {
                    // If it is not null, the add-in is registered
                    if (key != null)
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Fails when install detection or the registry write throws, for example without rights to
        /// write under HKEY_CLASSES_ROOT. The exception is logged and false is returned.
        /// </summary>
        private static bool RegisterCOMDll()
        {
            try
            {
                AldenoInstalls.Instance.Client.DetectInstall();

                var installDir = AldenoInstalls.Instance.Client.InstallDir;
                var comDllPath = System.IO.Path.Combine(installDir, ADDIN_EXE_NAME);

                AddLocalServerRegistryKey(classGUID, comDllPath);
                return true;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Error registering QuickBooks COM Dll");
                return false;
            }
        }

        /// <summary>
        /// A key that is already gone is not an error (see DeleteLocalServerRegistryKey), so this
        /// fails only when the delete itself throws.
        /// </summary>
        private static bool UnregisterComDll()
        {
            try
            {
                DeleteLocalServerRegistryKey(classGUID);
                return true;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Unregister error QuickBooks COM Dll");
                return false;
            }
        }

        /// <summary>
        /// CreateSubKey opens the key if it exists, or creates the full path, and the unnamed
        /// default value is set to the file path, replacing any earlier value. Example:
        /// CLSID\{classGUID}\LocalServer32 gets the default value &lt;InstallDir&gt;\miveRo.exe.
        /// </summary>
        private static void AddLocalServerRegistryKey(string objectGUID, string assemblyFilePath)
        {
            using (var subKey = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + objectGUID + @"\LocalServer32"))
            {
                subKey.SetValue("", assemblyFilePath);
            }
        }

        /// <summary>
        /// Removes the whole CLSID\{objectGUID} tree, not just LocalServer32; the false argument
        /// makes a missing key a no-op instead of an exception.
        /// </summary>
        private static void DeleteLocalServerRegistryKey(string objectGUID)
        {
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + objectGUID, false);
        }

        /// <summary>
        /// Stops at the first failure. If the COM key cannot be written, QuickBooks is never
        /// contacted. If QuickBooks registration fails, the registry key written just before stays
        /// in place.
        /// </summary>
        public static bool Register()
        {
            if (RegisterCOMDll() == false)
                return false;

            if (QuickBooksRegister() == false)
                return false;

            return true;
        }

        /// <summary>
        /// Creates the QBXMLRP2 request processor from its CLSID and opens a connection under
        /// appName. It then subscribes to data events and adds the menu; if the data subscription
        /// throws, the menu is never added. Any exception is logged and gives false, and the
        /// finally block closes the connection whenever the processor was created.
        /// </summary>
        private static bool QuickBooksRegister()
        {
            RequestProcessor2 requestProcessor = null;

            try
            {
                var clsIdType = Type.GetTypeFromCLSID(new Guid("45F5708E-3B43-4FA8-BE7E-A5F1849214CB"));
                requestProcessor = (RequestProcessor2)Activator.CreateInstance(clsIdType);

                requestProcessor.OpenConnection("", appName);

                SubscribeForEvents(requestProcessor);
                AddMenuItem(requestProcessor);

                return true;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "QuickBooks registration error");
                return false;
            }
            finally
            {
                if (requestProcessor != null)
                    requestProcessor.CloseConnection();
            }
        }

        /// <summary>
        /// Builds the UI-extension add through QBFC for qbXML 8 and sends its XML through the open
        /// processor. The status is checked only when the response holds exactly one
        /// UIExtensionSubscriptionAddRs; with none or several, the method returns without error.
        /// Codes "0" and "3180" are accepted. Any other code throws, with the code and message
        /// passed to String.Format using the resource string as the format.
        /// </summary>
        private static void AddMenuItem(RequestProcessor2 requestProcessor)
        {
            var appType = Type.GetTypeFromCLSID(new Guid("6C9E80E3-B780-4361-A693-5E5C6BDC83A9"));
            var sessionManager = (QBSessionManager)Activator.CreateInstance(appType);

            ISubscriptionMsgSetRequest requestMsgSet = sessionManager.CreateSubscriptionMsgSetRequest(QUICKBOOKS_XML_VERSION, (short)0);
            BuildUIExtensionSubscriptionAddXml(requestMsgSet);

            string responseXML = requestProcessor.ProcessSubscription(requestMsgSet.ToXMLString());

            var responseXmlDocument = new XmlDocument();
            responseXmlDocument.LoadXml(responseXML);
            XmlNodeList nodes = responseXmlDocument.GetElementsByTagName("UIExtensionSubscriptionAddRs");
            if (nodes.Count == 1)
            {
                XmlAttributeCollection attributes = nodes.Item(0).Attributes;
                string statusCode = attributes.GetNamedItem("statusCode").Value;
                string statusMessage = attributes.GetNamedItem("statusMessage").Value;
                if (statusCode != "0" && statusCode != "3180")
                {
                    throw new Exception(String.Format(StringExt.GetStringFromResource("AddMenuItemError"), statusCode, statusMessage));
                }
            }
        }

        /// <summary>
        /// Response handling matches AddMenuItem but looks for DataEventSubscriptionAddRs. Only a
        /// single such element is checked, and the same two status codes are accepted.
        /// </summary>
        private static void SubscribeForEvents(RequestProcessor2 requestProcessor)
        {
            var subscribeXmlBuilder = new StringBuilder();
            subscribeXmlBuilder = new StringBuilder(GetDataEventSubscriptionAddXML());

            string responseXML = requestProcessor.ProcessSubscription(subscribeXmlBuilder.ToString());

            var responseXmlDocument = new XmlDocument();
            responseXmlDocument.LoadXml(responseXML);
            XmlNodeList nodes = responseXmlDocument.GetElementsByTagName("DataEventSubscriptionAddRs");
            if (nodes.Count == 1)
            {
                XmlAttributeCollection attributes = nodes.Item(0).Attributes;
                string statusCode = attributes.GetNamedItem("statusCode").Value;
                string statusMessage = attributes.GetNamedItem("statusMessage").Value;
                if (statusCode != "0" && statusCode != "3180")
                {
                    throw new Exception(String.Format(StringExt.GetStringFromResource("SubscribeForEventsError"), statusCode, statusMessage));
                }
            }
        }

        /// <summary>
        /// For version 8.0 the result is a declaration, &lt;?qbxml version="8.0"?&gt;, then
        /// QBXML/QBXMLSubscriptionMsgsRq/DataEventSubscriptionAddRq/DataEventSubscriptionAdd. That
        /// element holds SubscriberID, COMCallbackInfo (AppName, CLSID), DeliveryPolicy and
        /// TrackLostEvents, followed by three ListEventSubscription and five TxnEventSubscription
        /// elements. Elements appear in the XML in the order the code appends them.
        /// </summary>
        private static string GetDataEventSubscriptionAddXML()
        {
            var requestXmlDocument = new XmlDocument();

            requestXmlDocument.AppendChild(requestXmlDocument.CreateXmlDeclaration("1.0", null, null));
            requestXmlDocument.AppendChild(requestXmlDocument.CreateProcessingInstruction("qbxml", "version=\"" + QUICKBOOKS_XML_VERSION_STRING + "\""));

            XmlElement qbXML = requestXmlDocument.CreateElement("QBXML");
            requestXmlDocument.AppendChild(qbXML);
            XmlElement qbXMLMsgsRq = requestXmlDocument.CreateElement("QBXMLSubscriptionMsgsRq");
            qbXML.AppendChild(qbXMLMsgsRq);

            var dataEventSubscription = requestXmlDocument.CreateElement("DataEventSubscriptionAddRq");
            qbXMLMsgsRq.AppendChild(dataEventSubscription);
            XmlElement dataEventSubscriptionAdd = requestXmlDocument.CreateElement("DataEventSubscriptionAdd");
            dataEventSubscription.AppendChild(dataEventSubscriptionAdd);
            // AppendChild returns the appended node, so InnerText fills the new SubscriberID
            // element; every leaf below is filled the same way.
            dataEventSubscriptionAdd.AppendChild(requestXmlDocument.CreateElement("SubscriberID")).InnerText = assemblyGUID;
            XmlElement comCallbackInfo = requestXmlDocument.CreateElement("COMCallbackInfo");
            dataEventSubscriptionAdd.AppendChild(comCallbackInfo);
            comCallbackInfo.AppendChild(requestXmlDocument.CreateElement("AppName")).InnerText = appName;
            comCallbackInfo.AppendChild(requestXmlDocument.CreateElement("CLSID")).InnerText = classGUID;
            dataEventSubscriptionAdd.AppendChild(requestXmlDocument.CreateElement("DeliveryPolicy")).InnerText = "DeliverAlways";
            dataEventSubscriptionAdd.AppendChild(requestXmlDocument.CreateElement("TrackLostEvents")).InnerText = "All";

			//Events to handle: Customer, Employee, Vendor, Bill, PurchaseOrder, Invoice, ReceivePayment and SalesOrder - Add operation
			
			//Customer - Add
            XmlElement customerSubscription = requestXmlDocument.CreateElement("ListEventSubscription");
            // List events use ListEventSubscription with ListEventType and ListEventOperation,
            // while the transaction events further down use TxnEventSubscription with TxnEventType
            // and TxnEventOperation. Each event gets its own subscription element.
            dataEventSubscriptionAdd.AppendChild(customerSubscription);
            customerSubscription.AppendChild(requestXmlDocument.CreateElement("ListEventType")).InnerText = "Customer";
            customerSubscription.AppendChild(requestXmlDocument.CreateElement("ListEventOperation")).InnerText = "Add";
			

			//Employee - Add
			XmlElement employeeSubscription = requestXmlDocument.CreateElement("ListEventSubscription");
            dataEventSubscriptionAdd.AppendChild(employeeSubscription);
            employeeSubscription.AppendChild(requestXmlDocument.CreateElement("ListEventType")).InnerText = "Employee";
            employeeSubscription.AppendChild(requestXmlDocument.CreateElement("ListEventOperation")).InnerText = "Add";

			//Vendor - Add
			XmlElement vendorSubscription = requestXmlDocument.CreateElement("ListEventSubscription");
            dataEventSubscriptionAdd.AppendChild(vendorSubscription);
            vendorSubscription.AppendChild(requestXmlDocument.CreateElement("ListEventType")).InnerText = "Vendor";
            vendorSubscription.AppendChild(requestXmlDocument.CreateElement("ListEventOperation")).InnerText = "Add";
			

			//Bill - Add
			XmlElement billSubscription = requestXmlDocument.CreateElement("TxnEventSubscription");
            dataEventSubscriptionAdd.AppendChild(billSubscription);
            billSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventType")).InnerText = "Bill";
            billSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventOperation")).InnerText = "Add";
			
			//PurchaseOrder - Add
			XmlElement purchaseOrderSubscription = requestXmlDocument.CreateElement("TxnEventSubscription");
            dataEventSubscriptionAdd.AppendChild(purchaseOrderSubscription);
            purchaseOrderSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventType")).InnerText = "PurchaseOrder";
            purchaseOrderSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventOperation")).InnerText = "Add";
			

            //Invoice - Add
            XmlElement invoiceSubscription = requestXmlDocument.CreateElement("TxnEventSubscription");
            dataEventSubscriptionAdd.AppendChild(invoiceSubscription);
            invoiceSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventType")).InnerText = "Invoice";
            invoiceSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventOperation")).InnerText = "Add";

            //ReceivePayment - Add
            XmlElement receivePaymentSubscription = requestXmlDocument.CreateElement("TxnEventSubscription");
            dataEventSubscriptionAdd.AppendChild(receivePaymentSubscription);
            receivePaymentSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventType")).InnerText = "ReceivePayment";
            receivePaymentSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventOperation")).InnerText = "Add";

            //SalesOrder - Add
            XmlElement salesOrderSubscription = requestXmlDocument.CreateElement("TxnEventSubscription");
            dataEventSubscriptionAdd.AppendChild(salesOrderSubscription);
            salesOrderSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventType")).InnerText = "SalesOrder";
            salesOrderSubscription.AppendChild(requestXmlDocument.CreateElement("TxnEventOperation")).InnerText = "Add";

			// OuterXml of the document includes the declaration and the processing instruction
			// ahead of the QBXML root.
			return requestXmlDocument.OuterXml;
        }

        /// <summary>
        /// Appends one UIExtensionSubscriptionAdd with the same subscriber ID, AppName and CLSID as
        /// the data subscription. It adds a File-menu submenu holding six items, appended in
        /// display order.
        /// </summary>
        private static void BuildUIExtensionSubscriptionAddXml(ISubscriptionMsgSetRequest requestMsgSet)
        {
            IUIExtensionSubscriptionAdd subscriptionAdd = requestMsgSet.AppendUIExtensionSubscriptionAddRq();
            subscriptionAdd.SubscriberID.SetValue(assemblyGUID);
            subscriptionAdd.COMCallbackInfo.AppName.SetValue(appName);
            subscriptionAdd.COMCallbackInfo.ORProgCLSID.CLSID.SetValue(classGUID);
            
            // Set to use the File menu, this will ensure 'Add-ins' group
            subscriptionAdd.MenuExtensionSubscription.AddToMenu.SetValue(ENAddToMenu.atmFile);

            //searchAttachedDocuments
            IMenuItem searchAttachedDocuments = subscriptionAdd.MenuExtensionSubscription.ORMenuSubmenu.Submenu.MenuItemList.Append();
            // The visible text is looked up in resources by key, while the EventTag is a fixed
            // string, so changing a translation never changes the tag.
            searchAttachedDocuments.MenuText.SetValue(StringExt.GetStringFromResource("SearchAttachedDocuments"));
            searchAttachedDocuments.EventTag.SetValue("Search Attached Documents");

            //attachAdditionalDocuments
            IMenuItem attachAdditionalDocuments = subscriptionAdd.MenuExtensionSubscription.ORMenuSubmenu.Submenu.MenuItemList.Append();
            attachAdditionalDocuments.MenuText.SetValue(StringExt.GetStringFromResource("AttachAdditionalDocuments"));
            attachAdditionalDocuments.EventTag.SetValue("Attach Additional Documents");

            //goToDrawer
            IMenuItem goToDrawer = subscriptionAdd.MenuExtensionSubscription.ORMenuSubmenu.Submenu.MenuItemList.Append();
            goToDrawer.MenuText.SetValue(StringExt.GetStringFromResource("GoToDrawer"));
            goToDrawer.EventTag.SetValue("Go to Drawer");

            //linkToDrawerOrFile
            IMenuItem linkToDrawerOrFile = subscriptionAdd.MenuExtensionSubscription.ORMenuSubmenu.Submenu.MenuItemList.Append();
            linkToDrawerOrFile.MenuText.SetValue(StringExt.GetStringFromResource("LinkToDrawerOrFile"));
            linkToDrawerOrFile.EventTag.SetValue("Link to Drawer/File");

            //settings
            IMenuItem settings = subscriptionAdd.MenuExtensionSubscription.ORMenuSubmenu.Submenu.MenuItemList.Append();
            settings.MenuText.SetValue(StringExt.GetStringFromResource("Settings"));
            settings.EventTag.SetValue("Settings");

            //help
            IMenuItem help = subscriptionAdd.MenuExtensionSubscription.ORMenuSubmenu.Submenu.MenuItemList.Append();
            help.MenuText.SetValue(StringExt.GetStringFromResource("Help"));
            help.EventTag.SetValue("Help");
        }

        /// <summary>
        /// Unlike Register, both steps always run: the CLSID tree is deleted even when QuickBooks
        /// cannot be reached. The result is false if either step failed.
        /// </summary>
        public static bool Unregister()
        {
            bool success = true;

            if (UnregisterComDll() == false) success = false;
            if (QuickBooksUnregister() == false) success = false;

            return success;
        }

        /// <summary>
        /// Deletes the data subscription before the UI extension; if the first delete throws, menu
        /// removal is skipped for this call and false is returned. The finally block closes the
        /// connection whenever the processor was created.
        /// </summary>
        private static bool QuickBooksUnregister()
        {
            RequestProcessor2 requestProcessor = null;

            try
            {
                var clsIdType = Type.GetTypeFromCLSID(new Guid("45F5708E-3B43-4FA8-BE7E-A5F1849214CB"));
                requestProcessor = (RequestProcessor2)Activator.CreateInstance(clsIdType);

                requestProcessor.OpenConnection("", appName);

                UnsubscribeForEvents(requestProcessor);
                RemoveMenuItems(requestProcessor);

                return true;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "QuickBooks Unregister error");
                return false;
            }
            finally
            {
                if (requestProcessor != null)
                    requestProcessor.CloseConnection();
            }
        }

        /// <summary>
        /// Only statusCode "0" passes here, so 3180, which the add requests tolerate, fails an
        /// unregister. If SubscriptionDelRs is missing, Item(0) is null and the attribute access
        /// throws; QuickBooksUnregister catches either exception.
        /// </summary>
        private static void UnsubscribeForEvents(RequestProcessor2 requestProcessor)
        {
            var unsubscribeXmlBuilder = new StringBuilder(GetSubscriptionDeleteXML());
            string responseXML = requestProcessor.ProcessSubscription(unsubscribeXmlBuilder.ToString());

            var responseXmlDocument = new XmlDocument();
            responseXmlDocument.LoadXml(responseXML);
            XmlAttributeCollection attributes = responseXmlDocument.GetElementsByTagName("SubscriptionDelRs").Item(0).Attributes;
            string statusCode = attributes.GetNamedItem("statusCode").Value;
            string statusMessage = attributes.GetNamedItem("statusMessage").Value;
            if (statusCode != "0")
            {
                throw new Exception(String.Format(StringExt.GetStringFromResource("UnsubscribeForEventsError"), statusCode, statusMessage));
            }
        }

        /// <summary>
        /// Same shape as GetDataEventSubscriptionAddXML's envelope, with version 8.0.
        /// SubscriptionDelRq carries assemblyGUID and SubscriptionType "Data", matching the
        /// subscriber ID of the data subscription added by SubscribeForEvents.
        /// </summary>
        private static String GetSubscriptionDeleteXML()
        {
            // Build the request XML
            XmlDocument requestXmlDocument = new XmlDocument();

            requestXmlDocument.AppendChild(requestXmlDocument.CreateXmlDeclaration("1.0", null, null));
            requestXmlDocument.AppendChild(requestXmlDocument.CreateProcessingInstruction("qbxml", "version=\"" + QUICKBOOKS_XML_VERSION_STRING + "\""));

            XmlElement qbXML = requestXmlDocument.CreateElement("QBXML");
            requestXmlDocument.AppendChild(qbXML);
            XmlElement qbXMLMsgsRq = requestXmlDocument.CreateElement("QBXMLSubscriptionMsgsRq");
            qbXML.AppendChild(qbXMLMsgsRq);

            XmlElement subscriptionDeleteXML = requestXmlDocument.CreateElement("SubscriptionDelRq");
            qbXMLMsgsRq.AppendChild(subscriptionDeleteXML);
            subscriptionDeleteXML.AppendChild(requestXmlDocument.CreateElement("SubscriberID")).InnerText = assemblyGUID;
            subscriptionDeleteXML.AppendChild(requestXmlDocument.CreateElement("SubscriptionType")).InnerText = "Data";

            return requestXmlDocument.OuterXml;
        }

        /// <summary>
        /// Removes the stUIExtension subscription for assemblyGUID, matching what AddMenuItem
        /// added, using a QBFC message set for qbXML 8. Unlike AddMenuItem, it requires a
        /// SubscriptionDelRs element, and any non-zero statusCode throws with a resource-formatted
        /// message.
        /// </summary>
        private static void RemoveMenuItems(RequestProcessor2 requestProcessor)
        {
            var appType = Type.GetTypeFromCLSID(new Guid("6C9E80E3-B780-4361-A693-5E5C6BDC83A9"));
            var sessionManager = (QBSessionManager)Activator.CreateInstance(appType);
            ISubscriptionMsgSetRequest requestMsgSet = sessionManager.CreateSubscriptionMsgSetRequest(QUICKBOOKS_XML_VERSION, (short)0);

            // Append SubscriptionDelRq
            ISubscriptionDel subscriptionDel = requestMsgSet.AppendSubscriptionDelRq();
            subscriptionDel.SubscriberID.SetValue(assemblyGUID);
            subscriptionDel.SubscriptionType.SetValue(ENSubscriptionType.stUIExtension);

            // Process request
            string responseXML = requestProcessor.ProcessSubscription(requestMsgSet.ToXMLString());

            // Parse response
            var responseXmlDocument = new XmlDocument();
            responseXmlDocument.LoadXml(responseXML);
            XmlAttributeCollection attributes = responseXmlDocument.GetElementsByTagName("SubscriptionDelRs").Item(0).Attributes;
            string statusCode = attributes.GetNamedItem("statusCode").Value;
            string statusSeverity = attributes.GetNamedItem("statusSeverity").Value;
            string statusMessage = attributes.GetNamedItem("statusMessage").Value;
            if (statusCode != "0")
            {
                throw new Exception(String.Format(StringExt.GetStringFromResource("RemoveMenuItemsError"), statusCode, statusMessage));
            }
        }
    }
}
