using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using brisaRex;
using Xunit;

namespace brisaRex.Tests
{
    // The qbXML that RegistrationManager sends to QuickBooks to subscribe the add-in to data events
    // and to remove that subscription again.
    public class SubscriptionXmlTests
    {
        private static XDocument Build(string builder)
        {
            var method = typeof(RegistrationManager).GetMethod(builder, BindingFlags.NonPublic | BindingFlags.Static);
            return XDocument.Parse((string)method.Invoke(null, null));
        }

        [Fact]
        public void DataEventSubscriptionAsksForAddEventsOfTheEightRecordTypesThroughTheAddinClass()
        {
            var doc = Build("GetDataEventSubscriptionAddXML");

            var pi = doc.Nodes().OfType<XProcessingInstruction>().Single();
            Assert.Equal("qbxml", pi.Target);
            Assert.Equal("version=\"8.0\"", pi.Data);

            var add = doc.Root.Element("QBXMLSubscriptionMsgsRq").Element("DataEventSubscriptionAddRq").Element("DataEventSubscriptionAdd");
            Assert.Equal(RegistrationManager.assemblyGUID, add.Element("SubscriberID").Value);
            Assert.Equal(RegistrationManager.classGUID, add.Element("COMCallbackInfo").Element("CLSID").Value);
            Assert.Equal("sybeLix", add.Element("COMCallbackInfo").Element("AppName").Value);

            Assert.Equal(new[] { "Customer", "Employee", "Vendor" },
                add.Elements("ListEventSubscription").Select(e => e.Element("ListEventType").Value));
            Assert.Equal(new[] { "Bill", "PurchaseOrder", "Invoice", "ReceivePayment", "SalesOrder" },
                add.Elements("TxnEventSubscription").Select(e => e.Element("TxnEventType").Value));
            Assert.All(add.Elements("ListEventSubscription"), e => Assert.Equal("Add", e.Element("ListEventOperation").Value));
            Assert.All(add.Elements("TxnEventSubscription"), e => Assert.Equal("Add", e.Element("TxnEventOperation").Value));
        }

        [Fact]
        public void SubscriptionDeleteRemovesTheDataSubscriptionOfTheSameSubscriber()
        {
            var subscribed = Build("GetDataEventSubscriptionAddXML").Descendants("SubscriberID").Single().Value;

            var del = Build("GetSubscriptionDeleteXML").Root.Element("QBXMLSubscriptionMsgsRq").Element("SubscriptionDelRq");

            Assert.Equal(subscribed, del.Element("SubscriberID").Value);
            Assert.Equal("Data", del.Element("SubscriptionType").Value);
        }
    }
}
