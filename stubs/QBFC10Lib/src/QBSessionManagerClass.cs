// Stand-in for the QBFC10 session manager of QuickBooks (QBFC10Lib.QBSessionManagerClass).
// QuickBooks is a host program that cannot run here. This plain stand-in opens and closes its
// session, builds the qbXML of the requests the code appends, and answers every query as a
// QuickBooks with no matching record would: a status, no data. It holds no company data and no licence.
namespace QBFC10Lib
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml.Linq;

    [Guid("6C9E80E3-B780-4361-A693-5E5C6BDC83A9")]
    [ClassInterface(ClassInterfaceType.None)]
    public class QBSessionManagerClass : QBSessionManager
    {
        private bool connected;
        private bool sessionOpen;

        public void OpenConnection2(string appID, string appName, ENConnectionType connType)
        {
            connected = true;
        }

        public void BeginSession(string qbFile, ENOpenMode openMode)
        {
            if (!connected)
                throw new COMException("BeginSession needs an open connection.");
            sessionOpen = true;
        }

        public void EndSession()
        {
            sessionOpen = false;
        }

        public void CloseConnection()
        {
            connected = false;
        }

        public IMsgSetRequest CreateMsgSetRequest(string country, short qbXMLMajorVersion, short qbXMLMinorVersion)
        {
            return new QbMsgSetRequest(qbXMLMajorVersion + "." + qbXMLMinorVersion, "QBXMLMsgsRq");
        }

        public IMsgSetResponse DoRequests(IMsgSetRequest request)
        {
            if (!sessionOpen)
                throw new COMException("DoRequests needs an open session.");
            var rq = (QbMsgSetRequest)request;
            var rs = new XElement("QBXMLMsgsRs");
            foreach (var query in rq.Messages.Elements())
            {
                rs.Add(new XElement(query.Name.LocalName.Substring(0, query.Name.LocalName.Length - 2) + "Rs",
                    new XAttribute("statusCode", "1"),
                    new XAttribute("statusSeverity", "Info"),
                    new XAttribute("statusMessage", "No matching object: no QuickBooks company data is present here.")));
            }
            return new QbMsgSetResponse(new XDocument(new XDeclaration("1.0", null, null), new XElement("QBXML", rs)));
        }

        public ISubscriptionMsgSetRequest CreateSubscriptionMsgSetRequest(int qbXMLMajorVersion, short qbXMLMinorVersion)
        {
            return new QbMsgSetRequest(qbXMLMajorVersion + "." + qbXMLMinorVersion, "QBXMLSubscriptionMsgsRq");
        }
    }

    /// <summary>A message set: each Append adds one request element.</summary>
    internal class QbMsgSetRequest : IMsgSetRequest, ISubscriptionMsgSetRequest
    {
        private readonly string version;
        internal readonly XElement Messages;

        internal QbMsgSetRequest(string version, string messagesName)
        {
            this.version = version;
            Messages = new XElement(messagesName);
        }

        public string ToXMLString()
        {
            var doc = new XDocument(new XDeclaration("1.0", null, null),
                new XProcessingInstruction("qbxml", "version=\"" + version + "\""),
                new XElement("QBXML", Messages));
            return doc.Declaration + doc.ToString(SaveOptions.DisableFormatting);
        }

        private QbNode Append(string requestName, string innerName)
        {
            var rq = new XElement(requestName);
            Messages.Add(rq);
            if (innerName == null)
                return new QbNode(rq);
            var inner = new XElement(innerName);
            rq.Add(inner);
            return new QbNode(inner);
        }

        public IReceivePaymentQuery AppendReceivePaymentQueryRq() { return Append("ReceivePaymentQueryRq", null); }
        public IVendorQuery AppendVendorQueryRq() { return Append("VendorQueryRq", null); }
        public IPurchaseOrderQuery AppendPurchaseOrderQueryRq() { return Append("PurchaseOrderQueryRq", null); }
        public IBillQuery AppendBillQueryRq() { return Append("BillQueryRq", null); }
        public ISalesOrderQuery AppendSalesOrderQueryRq() { return Append("SalesOrderQueryRq", null); }
        public IInvoiceQuery AppendInvoiceQueryRq() { return Append("InvoiceQueryRq", null); }
        public ICustomerQuery AppendCustomerQueryRq() { return Append("CustomerQueryRq", null); }
        public IEmployeeQuery AppendEmployeeQueryRq() { return Append("EmployeeQueryRq", null); }
        public IUIExtensionSubscriptionAdd AppendUIExtensionSubscriptionAddRq() { return Append("UIExtensionSubscriptionAddRq", "UIExtensionSubscriptionAdd"); }
        public ISubscriptionDel AppendSubscriptionDelRq() { return Append("SubscriptionDelRq", null); }
    }

    internal class QbMsgSetResponse : IMsgSetResponse
    {
        private readonly XDocument doc;

        internal QbMsgSetResponse(XDocument doc)
        {
            this.doc = doc;
        }

        public string ToXMLString()
        {
            return doc.Declaration + doc.ToString(SaveOptions.DisableFormatting);
        }
    }

    /// <summary>
    /// One element of a request. A property opens (or reuses) the child element of its name; the OR
    /// choices add no element of their own; SetValue fills the element's text.
    /// </summary>
    internal class QbNode : IBillQuery, IORBillQuery, ICustomerQuery, IORCustomerListQuery, IEmployeeQuery, IORListQuery,
        IInvoiceQuery, IORInvoiceQuery, IPurchaseOrderQuery, IReceivePaymentQuery, IORTxnQuery, ISalesOrderQuery,
        IORTxnNoAccountQuery, IVendorQuery, IORVendorListQuery, IQBBoolType,
        IUIExtensionSubscriptionAdd, ICOMCallbackInfo, IORProgCLSID, IMenuExtensionSubscription, IORMenuSubmenu, ISubmenu,
        IMenuItemList, IMenuItem, ISubscriptionDel, IQBStringType, IQBGUIDType, IQBENAddToMenuType, IQBENSubscriptionTypeType
    {
        private readonly XElement element;

        internal QbNode(XElement element)
        {
            this.element = element;
        }

        private QbNode Child(string name)
        {
            var child = element.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                element.Add(child);
            }
            return new QbNode(child);
        }

        public IORBillQuery ORBillQuery { get { return this; } }
        public IORCustomerListQuery ORCustomerListQuery { get { return this; } }
        public IORListQuery ORListQuery { get { return this; } }
        public IORInvoiceQuery ORInvoiceQuery { get { return this; } }
        public IORTxnQuery ORTxnQuery { get { return this; } }
        public IORTxnNoAccountQuery ORTxnNoAccountQuery { get { return this; } }
        public IORVendorListQuery ORVendorListQuery { get { return this; } }
        public IORProgCLSID ORProgCLSID { get { return this; } }
        public IORMenuSubmenu ORMenuSubmenu { get { return this; } }

        public IBSTRList TxnIDList { get { return new QbIdList(element, "TxnID"); } }
        public IBSTRList ListIDList { get { return new QbIdList(element, "ListID"); } }

        public IQBBoolType IncludeLineItems { get { return Child("IncludeLineItems"); } }
        public IQBBoolType IncludeLinkedTxns { get { return Child("IncludeLinkedTxns"); } }

        public IQBGUIDType SubscriberID { get { return Child("SubscriberID"); } }
        public ICOMCallbackInfo COMCallbackInfo { get { return Child("COMCallbackInfo"); } }
        public IMenuExtensionSubscription MenuExtensionSubscription { get { return Child("MenuExtensionSubscription"); } }
        public IQBStringType AppName { get { return Child("AppName"); } }
        public IQBGUIDType CLSID { get { return Child("CLSID"); } }
        public IQBENAddToMenuType AddToMenu { get { return Child("AddToMenu"); } }
        public ISubmenu Submenu { get { return Child("Submenu"); } }
        public IMenuItemList MenuItemList { get { return this; } }
        public IQBStringType MenuText { get { return Child("MenuText"); } }
        public IQBStringType EventTag { get { return Child("EventTag"); } }
        public IQBENSubscriptionTypeType SubscriptionType { get { return Child("SubscriptionType"); } }

        public IMenuItem Append()
        {
            var item = new XElement("MenuItem");
            element.Add(item);
            return new QbNode(item);
        }

        public void SetValue(bool val) { element.Value = val ? "true" : "false"; }
        public void SetValue(string val) { element.Value = val ?? string.Empty; }
        public void SetValue(ENAddToMenu val) { element.Value = val.ToString().Substring(3); }
        public void SetValue(ENSubscriptionType val) { element.Value = val.ToString().Substring(2); }
    }

    internal class QbIdList : IBSTRList
    {
        private readonly XElement parent;
        private readonly string name;

        internal QbIdList(XElement parent, string name)
        {
            this.parent = parent;
            this.name = name;
        }

        public void Add(string addValue)
        {
            parent.Add(new XElement(name, addValue));
        }
    }
}
