using selnoTo;
using weldeRel.Data.Profiling;
using Xunit;

namespace selnoTo.Tests
{
    /// <summary>
    /// The QuickBooks records the add-in hands over: their ids and the drawer names made for them.
    /// </summary>
    public class QuickBooksManagerTests
    {
        private const string BillXml =
            "<QBXML><QBXMLMsgsRs><BillQueryRs><BillRet><TxnID>12-345</TxnID>" +
            "<VendorRef><ListID>80-1</ListID><FullName>Acme Supply</FullName></VendorRef>" +
            "<RefNumber>INV-9</RefNumber><AmountDue>10.50</AmountDue></BillRet></BillQueryRs></QBXMLMsgsRs></QBXML>";

        private const string EmployeeXml =
            "<QBXML><QBXMLMsgsRs><EmployeeQueryRs><EmployeeRet><ListID>80-7</ListID>" +
            "<FirstName>Jane</FirstName><LastName>Doe</LastName></EmployeeRet></EmployeeQueryRs></QBXMLMsgsRs></QBXML>";

        [Fact]
        public void ItemIdsAreTheTransactionOrListId()
        {
            Assert.Equal("12-345", QuickBooksManager.Instance.ParseQuickBooksItemId("Bill", BillXml));
            Assert.Equal("80-7", QuickBooksManager.Instance.ParseQuickBooksItemId("Employee", EmployeeXml));
            // A record of another kind than the one named has no id.
            Assert.Equal(string.Empty, QuickBooksManager.Instance.ParseQuickBooksItemId("Invoice", BillXml));
        }

        [Fact]
        public void ServerProfileAttributesTakeTheRecordsValues()
        {
            var serverProfile = new AldenoProfile { DisplayName = "QuickBooks Bill" };
            serverProfile.Attributes.Add(new AldenoAttribute { DisplayName = "Ref Number" });
            serverProfile.Attributes.Add(new AldenoAttribute { DisplayName = "Vendor" });
            serverProfile.Attributes.Add(new AldenoAttribute { DisplayName = "Memo", Value = "kept" });

            AldenoProfile profile = QuickBooksManager.Instance.ParseQuickBooksItem("Bill", BillXml, serverProfile);

            Assert.Equal("INV-9", profile.Attributes[0].Value);
            Assert.Equal("Acme Supply", profile.Attributes[1].Value);
            Assert.Equal("kept", profile.Attributes[2].Value);
            // The server's profile itself is left as it was.
            Assert.Equal(string.Empty, serverProfile.Attributes[0].Value);
        }

        [Fact]
        public void DrawerNamesComeFromTheNameOrLastAndFirstName()
        {
            AldenoProfile employee = QuickBooksManager.Instance.ParseQuickBooksItem("Employee", EmployeeXml, null);
            Assert.Equal("Doe, Jane", QuickBooksManager.CreateDrawerName(employee));

            AldenoProfile vendor = QuickBooksManager.Instance.ParseQuickBooksItem("Vendor",
                "<VendorRet><ListID>80-1</ListID><Name>Acme Supply</Name><CompanyName>Acme Ltd</CompanyName><FirstName>Al</FirstName></VendorRet>", null);
            Assert.Equal("Acme Supply", QuickBooksManager.CreateDrawerName(vendor));
        }
    }
}
