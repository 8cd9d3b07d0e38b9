using weldeRel.Classes.Integrations.Fishbowl;
using weldeRel.Data.Profiling;
using System.Collections.Generic;
using Xunit;

namespace weldeRel.Tests
{
    public class FishbowlTests
    {
        private const string PurchaseOrders =
            "<FbiXml><FbiMsgsRs statusCode=\"1000\"><GetPOListRs statusCode=\"1000\">" +
            "<PurchaseOrder><Number>100</Number><Status>Issued</Status><Buyer>ann</Buyer></PurchaseOrder>" +
            "<PurchaseOrder><Number>101</Number><Status>Fulfilled</Status><Buyer>bob</Buyer><FOB>Origin</FOB>" +
            "<RemitTo><Name>Widgets Inc</Name><AddressField>1 Main St</AddressField><City>Boston</City></RemitTo>" +
            "<Items><PurchaseOrderItem><PartNumber>W-1</PartNumber><Status>Picked</Status><Quantity>5</Quantity></PurchaseOrderItem></Items>" +
            "</PurchaseOrder></GetPOListRs></FbiMsgsRs></FbiXml>";

        [Fact]
        public void PurchaseOrderIsParsedAndFillsTheProfile()
        {
            PurchaseOrder po = PurchaseOrder.Parse(PurchaseOrders, "101");

            Assert.Equal("1000", po.StatusCode);
            Assert.Equal("101", po.Number);
            Assert.Equal("Fulfilled", po.Status);
            Assert.Equal("Widgets Inc", po.VendorName);
            Assert.Equal("Boston", po.VendorCity);
            Assert.Null(po.ShippingName);
            Assert.Equal("W-1", po.PartNumber);
            Assert.Equal("Picked", po.PurchaseOrderItemStatus);

            var profile = new AldenoProfile { Attributes = new List<AldenoAttribute>
            {
                new AldenoAttribute { DisplayName = "VendorName" },
                new AldenoAttribute { DisplayName = "PurchaseOrderItemStatus" },
                new AldenoAttribute { DisplayName = "vendorname", Value = "kept" },
            } };
            po.FillProfile(profile);
            Assert.Equal("Widgets Inc", profile.Attributes[0].Value);
            Assert.Equal("Picked", profile.Attributes[1].Value);
            Assert.Equal("kept", profile.Attributes[2].Value);
        }

        [Fact]
        public void UnknownPurchaseOrderGivesNull()
        {
            Assert.Null(PurchaseOrder.Parse(PurchaseOrders, "999"));
        }

        [Fact]
        public void VendorTakesTheDefaultAddress()
        {
            Vendor vendor = Vendor.Parse(
                "<FbiXml><FbiMsgsRs><VendorGetRs statusCode=\"1000\"><Vendor><Name>Widgets Inc</Name>" +
                "<DefPaymentTerms>Net 30</DefPaymentTerms><CreditLimit>5000</CreditLimit><Addresses>" +
                "<Address><Street>9 Side St</Street><City>Albany</City><Default>false</Default></Address>" +
                "<Address><Street>1 Main St</Street><City>Boston</City><State><Name>MA</Name></State><Zip>02101</Zip>" +
                "<Country><Name>US</Name></Country><Default>true</Default></Address>" +
                "</Addresses></Vendor></VendorGetRs></FbiMsgsRs></FbiXml>");

            Assert.Equal("1000", vendor.StatusCode);
            Assert.Equal("Widgets Inc", vendor.Name);
            Assert.Equal("Net 30", vendor.PaymentTerms);
            Assert.Equal("1 Main St", vendor.Address);
            Assert.Equal("Boston", vendor.City);
            Assert.Equal("MA", vendor.State);
            Assert.Equal("US", vendor.Country);
        }

        [Fact]
        public void VendorNotFoundGivesNull()
        {
            Assert.Null(Vendor.Parse("<FbiXml><FbiMsgsRs><VendorGetRs statusCode=\"3100\" /></FbiMsgsRs></FbiXml>"));
        }
    }
}
