using System;
using System.Reflection;
using System.Xml.Linq;
using miveRo;
using Xunit;

namespace miveRo.Tests
{
    // How the add-in reads the event XML QuickBooks sends it and the ids inside QuickBooks records.
    public class EventXmlTests
    {
        private static void ParseMenuItemEvent(string eventXml, out string id, out string type)
        {
            var method = typeof(QuickBooksEventHandler).GetMethod("ParseMenuItemEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            var args = new object[] { XElement.Parse(eventXml), null, null };
            method.Invoke(new QuickBooksEventHandler(), args);
            id = (string)args[1];
            type = (string)args[2];
        }

        private const string MenuEventOnTransaction =
            "<QBXML><QBXMLEvents><UIExtensionEvent><CompanyFilePath>c:\\co.qbw</CompanyFilePath>" +
            "<EventTag>Go to Drawer</EventTag><CurrentWindow><TxnID>1A2-123</TxnID><TxnType>Bill</TxnType></CurrentWindow>" +
            "</UIExtensionEvent></QBXMLEvents></QBXML>";

        [Fact]
        public void MenuEventOnATransactionWindowGivesTheTransactionIdAndType()
        {
            ParseMenuItemEvent(MenuEventOnTransaction, out var id, out var type);

            Assert.Equal("1A2-123", id);
            Assert.Equal("Bill", type);
        }

        [Fact]
        public void MenuEventOnAListWindowGivesTheListIdAndType()
        {
            ParseMenuItemEvent(
                "<QBXML><QBXMLEvents><UIExtensionEvent><EventTag>Go to Drawer</EventTag>" +
                "<CurrentWindow><ListID>80000001-1</ListID><ListType>Vendor</ListType></CurrentWindow>" +
                "</UIExtensionEvent></QBXMLEvents></QBXML>", out var id, out var type);

            Assert.Equal("80000001-1", id);
            Assert.Equal("Vendor", type);
        }

        [Fact]
        public void MenuEventWithoutACurrentWindowGivesNoIdAndNoType()
        {
            ParseMenuItemEvent("<QBXML><QBXMLEvents><UIExtensionEvent><EventTag>Help</EventTag></UIExtensionEvent></QBXMLEvents></QBXML>",
                out var id, out var type);

            Assert.Null(id);
            Assert.Null(type);
        }

        [Fact]
        public void TransactionEventWithTwoTransactionIdsIsRejectedBeforeAnythingIsFetched()
        {
            var dataEvent = XElement.Parse(
                "<DataEvent><TxnEvent><TxnEventType>Bill</TxnEventType><TxnEventOperation>Add</TxnEventOperation>" +
                "<TxnID>1</TxnID><TxnID>2</TxnID></TxnEvent></DataEvent>");

            Assert.Throws<InvalidOperationException>(() => new QuickBooksEventHandler().ParseTransactionEvent(dataEvent));
        }

        [Fact]
        public void VendorIdIsTakenFromTheBillsVendorReference()
        {
            var extract = typeof(QuickBooksEventHandler).Assembly.GetType("miveRo.ItemHandlers")
                .GetMethod("ExtractVendorIdFromBill", BindingFlags.Public | BindingFlags.Static);

            var vendorId = (string)extract.Invoke(null, new object[] {
                "<QBXML><QBXMLMsgsRs><BillQueryRs statusCode=\"0\"><BillRet><TxnID>5-1</TxnID>" +
                "<VendorRef><ListID>80000004-1</ListID><FullName>Paper Co</FullName></VendorRef>" +
                "</BillRet></BillQueryRs></QBXMLMsgsRs></QBXML>" });

            Assert.Equal("80000004-1", vendorId);
        }
    }
}
