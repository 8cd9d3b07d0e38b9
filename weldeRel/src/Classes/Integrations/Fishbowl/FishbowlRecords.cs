using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using weldeRel.Data.Profiling;

namespace weldeRel.Classes.Integrations.Fishbowl
{
    /// <summary>
    /// Customer fields read from a CustomerGetRs response, as strings; the default address is the
    /// one whose Default is "true".
    /// </summary>
    public class Customer
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string Status { get; set; }
        public string CreditLimit { get; set; }
        public string PaymentTerms { get; set; }
        public string ShipTerms { get; set; }
        public string Note { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string StatusCode { get; set; }

        /// <summary>
        /// Null when the response holds no Customer.
        /// </summary>
        public static Customer Parse(string xml)
        {
            XElement root = XElement.Parse(xml);
            Customer customer = new Customer();
            XElement response = root.Descendants("CustomerGetRs").FirstOrDefault();
            customer.StatusCode = response != null && response.Attribute("statusCode") != null ? response.Attribute("statusCode").Value : null;
            XElement node = root.Descendants("Customer").FirstOrDefault();
            if (node == null)
                return null;

            customer.Name = FishbowlXml.First(node, "Name");
            customer.Number = FishbowlXml.First(node, "Number");
            customer.Status = FishbowlXml.First(node, "Status");
            customer.CreditLimit = FishbowlXml.First(node, "CreditLimit");
            customer.PaymentTerms = FishbowlXml.First(node, "DefPaymentTerms");
            customer.ShipTerms = FishbowlXml.First(node, "DefShipTerms");
            customer.Note = FishbowlXml.First(node, "Note");
            XElement address = node.Descendants("Address").FirstOrDefault(a => FishbowlXml.First(a, "Default") == "true");
            if (address != null)
            {
                customer.Address = FishbowlXml.First(address, "Street");
                customer.City = FishbowlXml.First(address, "City");
                customer.State = address.Descendants("State").Descendants("Name").Select(e => e.Value).FirstOrDefault();
                customer.Zip = FishbowlXml.First(address, "Zip");
                customer.Country = address.Descendants("Country").Descendants("Name").Select(e => e.Value).FirstOrDefault();
            }
            return customer;
        }

        /// <summary>
        /// Each profile attribute named like a property (exact case) gets its value.
        /// </summary>
        public void FillProfile(AldenoProfile profile)
        {
            FishbowlXml.FillProfile(this, profile);
        }
    }

    /// <summary>
    /// A sales order read from a LoadSORs response: the header, the bill-to and ship-to addresses
    /// and the first line item, as strings.
    /// </summary>
    public class SalesOrder
    {
        public string Number { get; set; }
        public string Status { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPO { get; set; }
        public string Salesman { get; set; }
        public string CreatedDate { get; set; }
        public string IssuedDate { get; set; }
        public string PaymentTerms { get; set; }
        public string ShippingTerms { get; set; }
        public string FOB { get; set; }
        public string TotalPrice { get; set; }
        public string Note { get; set; }
        public string BillToName { get; set; }
        public string BillToAddress { get; set; }
        public string BillToCity { get; set; }
        public string BillToState { get; set; }
        public string BillToZip { get; set; }
        public string BillToCountry { get; set; }
        public string ShipToName { get; set; }
        public string ShipToAddress { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToState { get; set; }
        public string ShipToZip { get; set; }
        public string ShipToCountry { get; set; }
        public string ProductNumber { get; set; }
        public string Description { get; set; }
        public string Quantity { get; set; }
        public string UnitPrice { get; set; }
        public string StatusCode { get; set; }

        /// <summary>
        /// Null when the response holds no SalesOrder.
        /// </summary>
        public static SalesOrder Parse(string xml)
        {
            XElement root = XElement.Parse(xml);
            SalesOrder so = new SalesOrder();
            XElement response = root.Descendants("LoadSORs").FirstOrDefault();
            so.StatusCode = response != null && response.Attribute("statusCode") != null ? response.Attribute("statusCode").Value : null;
            XElement node = root.Descendants("SalesOrder").FirstOrDefault();
            if (node == null)
                return null;

            so.Number = FishbowlXml.First(node, "Number");
            so.Status = FishbowlXml.First(node, "Status");
            so.CustomerName = FishbowlXml.First(node, "CustomerName");
            so.CustomerPO = FishbowlXml.First(node, "CustomerPO");
            so.Salesman = FishbowlXml.First(node, "Salesman");
            so.CreatedDate = FishbowlXml.First(node, "CreatedDate");
            so.IssuedDate = FishbowlXml.First(node, "IssuedDate");
            so.PaymentTerms = FishbowlXml.First(node, "PaymentTerms");
            so.ShippingTerms = FishbowlXml.First(node, "ShippingTerms");
            so.FOB = FishbowlXml.First(node, "FOB");
            so.TotalPrice = FishbowlXml.First(node, "TotalPrice");
            so.Note = FishbowlXml.First(node, "Note");
            XElement billTo = node.Element("BillTo");
            if (billTo != null)
            {
                so.BillToName = FishbowlXml.First(billTo, "Name");
                so.BillToAddress = FishbowlXml.First(billTo, "AddressField");
                so.BillToCity = FishbowlXml.First(billTo, "City");
                so.BillToState = FishbowlXml.First(billTo, "State");
                so.BillToZip = FishbowlXml.First(billTo, "Zip");
                so.BillToCountry = FishbowlXml.First(billTo, "Country");
            }
            XElement ship = node.Element("Ship");
            if (ship != null)
            {
                so.ShipToName = FishbowlXml.First(ship, "Name");
                so.ShipToAddress = FishbowlXml.First(ship, "AddressField");
                so.ShipToCity = FishbowlXml.First(ship, "City");
                so.ShipToState = FishbowlXml.First(ship, "State");
                so.ShipToZip = FishbowlXml.First(ship, "Zip");
                so.ShipToCountry = FishbowlXml.First(ship, "Country");
            }
            XElement item = node.Descendants("SalesOrderItem").FirstOrDefault();
            if (item != null)
            {
                so.ProductNumber = FishbowlXml.First(item, "ProductNumber");
                so.Description = FishbowlXml.First(item, "Description");
                so.Quantity = FishbowlXml.First(item, "Quantity");
                so.UnitPrice = FishbowlXml.First(item, "ProductPrice");
            }
            return so;
        }

        /// <summary>
        /// Each profile attribute named like a property (exact case) gets its value.
        /// </summary>
        public void FillProfile(AldenoProfile profile)
        {
            FishbowlXml.FillProfile(this, profile);
        }
    }

    internal static class FishbowlXml
    {
        public static string First(XElement node, string name)
        {
            return node.Descendants(name).Select(e => e.Value).FirstOrDefault();
        }

        /// <summary>
        /// Attributes with other names keep their values; StatusCode is not record data.
        /// </summary>
        public static void FillProfile(object record, AldenoProfile profile)
        {
            foreach (AldenoAttribute attr in profile.Attributes)
            {
                if (attr.DisplayName == null || attr.DisplayName == "StatusCode")
                    continue;
                PropertyInfo property = record.GetType().GetProperty(attr.DisplayName, typeof(string));
                if (property != null)
                    attr.Value = (string)property.GetValue(record, null);
            }
        }
    }
}
