/*
 * Turns an XML response into one flat purchase order record and copies its values into a profile's
 * attributes. Parse looks at every PurchaseOrder element and picks the one whose Number equals the
 * requested number. From it, it copies the first matching text of header fields, the RemitTo
 * block, the Ship block and the first PurchaseOrderItem into string properties. FillProfile then
 * goes through the profile's attributes and sets each one whose display name matches a property
 * name. FillProfile only reads the properties, so they must be filled first, usually by Parse.
 * Every value stays as the raw element text, with no conversion.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Log4NetSingleton;
using weldeRel.Data.Profiling;


namespace weldeRel.Classes.Integrations.Fishbowl
{
    /// <summary>
    /// Holds one purchase order, flattened to a single line item. Every property is the text of an
    /// XML element, or null when Parse found no such element.
    /// </summary>
    public class PurchaseOrder
    {
        public string Number { get; set; }
        public string Status { get; set; }
        public string Buyer { get; set; }
        public string CreatedDate { get; set; }
        public string FirstShipDate { get; set; }
        public string ShippingCost { get; set; }
        public string ShippingTerms { get; set; }
        public string PaymentTerms { get; set; }
        public string FOB { get; set; }

        /// <summary>
        /// The vendor fields come only from a RemitTo block, and the shipping fields only from a
        /// Ship block. Each group stays null as a whole when its block is absent.
        /// </summary>
        public string VendorName { get; set; }
        public string VendorAddress { get; set; }
        public string VendorCity { get; set; }
        public string VendorState { get; set; }
        public string VendorZip { get; set; }
        public string VendorCountry { get; set; }

        public string ShippingName { get; set; }
        public string ShippingAddress { get; set; }
        public string ShippingCity { get; set; }
        public string ShippingState { get; set; }
        public string ShippingZip { get; set; }
        public string ShippingCountry { get; set; }

        /// <summary>
        /// The item fields describe only the first PurchaseOrderItem under the matched order; any
        /// later items are not read.
        /// </summary>
        public string PartNumber { get; set; }
        public string Description { get; set; }
        public string Quantity { get; set; }
        public string QuantityFulfilled { get; set; }
        public string QuantityPicked { get; set; }
        public string UOMCode { get; set; }
        public string VendorPartNum { get; set; }
        public string ItemType { get; set; }
        public string PurchaseOrderItemStatus { get; set; }
        public string Note { get; set; }
        public string UnitCost { get; set; }
        public string ScheduledFulfillmentDate { get; set; }

        /// <summary>
        /// Holds the statusCode attribute of the first GetPOListRs element. It is null when that
        /// element or the attribute is missing, because casting a missing XAttribute to string
        /// gives null.
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// Returns null when no PurchaseOrder has a matching Number, so that null carries no
        /// StatusCode. XElement.Parse throws on malformed or null XML, and Parse does not catch the
        /// exception.
        /// </summary>
        public static PurchaseOrder Parse(string xml, string purchaseOrderNumber)
        {
            // Parse cannot test po for null to see whether an order was found, since po is always
            // created, so it tracks a match with this flag.
            bool isPODataFound = false;

            PurchaseOrder po = new PurchaseOrder();

            XElement root = XElement.Parse(xml);

            var GetPOListRs = root.Descendants("GetPOListRs").FirstOrDefault();

            // Root.Descendants searches the whole tree, so the response element is found at any
            // depth.
            po.StatusCode = GetPOListRs == null ? null : (string)GetPOListRs.Attribute("statusCode");

            //Find Purchase Order Number
            foreach (XElement purchaseOrder in root.Descendants("PurchaseOrder"))
            {
                // Takes the first Number element anywhere under this order, in document order. The
                // comparison is exact and case-sensitive, and an order with no Number gives null,
                // which never equals a non-null requested number.
                string thisPONum = purchaseOrder.Descendants("Number").Select(item => item.Value).FirstOrDefault();
                //check for find purchase order num
                if (thisPONum != purchaseOrderNumber) continue;

                // The loop does not stop at a match. If two orders share the number, the later one
                // overwrites the header fields, even with null. Its vendor, shipping or item
                // fields replace the earlier ones only when it has the matching block.
                isPODataFound = true;
                po.Number = thisPONum;
                // Descendants looks at every depth. When the order has no header Status of its
                // own, this can pick up a Status nested deeper, such as one inside an item,
                // whichever comes first in document order.
                po.Status = purchaseOrder.Descendants("Status").Select(item => item.Value).FirstOrDefault();
                po.Buyer = purchaseOrder.Descendants("Buyer").Select(item => item.Value).FirstOrDefault();
                po.CreatedDate = purchaseOrder.Descendants("CreatedDate").Select(item => item.Value).FirstOrDefault();
                po.FirstShipDate = purchaseOrder.Descendants("FirstShipDate").Select(item => item.Value).FirstOrDefault();
                po.ShippingCost = purchaseOrder.Descendants("ShippingCost").Select(item => item.Value).FirstOrDefault();
                po.ShippingTerms = purchaseOrder.Descendants("ShippingTerms").Select(item => item.Value).FirstOrDefault();
                po.PaymentTerms = purchaseOrder.Descendants("PaymentTerms").Select(item => item.Value).FirstOrDefault();
                po.FOB = purchaseOrder.Descendants("FOB").Select(item => item.Value).FirstOrDefault();

                //If there's Remit to Vendor data
                var remitToVendor = purchaseOrder.Descendants("RemitTo").Select(item => item).FirstOrDefault();
                // Without this check, calling Descendants on a null element would throw. Skipping
                // the block leaves the vendor fields null, or as an earlier match set them.
                if (remitToVendor != null)
                {
                    po.VendorName = remitToVendor.Descendants("Name").Select(item => item.Value).FirstOrDefault();
                    po.VendorAddress = remitToVendor.Descendants("AddressField").Select(item => item.Value).FirstOrDefault();
                    po.VendorCity = remitToVendor.Descendants("City").Select(item => item.Value).FirstOrDefault();
                    po.VendorState = remitToVendor.Descendants("State").Select(item => item.Value).FirstOrDefault();
                    po.VendorZip = remitToVendor.Descendants("Zip").Select(item => item.Value).FirstOrDefault();
                    po.VendorCountry = remitToVendor.Descendants("Country").Select(item => item.Value).FirstOrDefault();
                }

                //If there's Ship Data
                var shipData = purchaseOrder.Descendants("Ship").Select(item => item).FirstOrDefault();
                // The Ship block is handled the same way as RemitTo and uses the same child names.
                // Because lookups are scoped to shipData, a Name here cannot come from RemitTo.
                if (shipData != null)
                {
                    po.ShippingName = shipData.Descendants("Name").Select(item => item.Value).FirstOrDefault();
                    po.ShippingAddress = shipData.Descendants("AddressField").Select(item => item.Value).FirstOrDefault();
                    po.ShippingCity = shipData.Descendants("City").Select(item => item.Value).FirstOrDefault();
                    po.ShippingState = shipData.Descendants("State").Select(item => item.Value).FirstOrDefault();
                    po.ShippingZip = shipData.Descendants("Zip").Select(item => item.Value).FirstOrDefault();
                    po.ShippingCountry = shipData.Descendants("Country").Select(item => item.Value).FirstOrDefault();
                }

                //If there's Purchase Order Item Data
                var itemData = purchaseOrder.Descendants("PurchaseOrderItem").Select(item => item).FirstOrDefault();
                // Only the first item is read; for example, an order with three items fills these
                // fields from item one alone.
                if (itemData != null)
                {
                    po.PartNumber = itemData.Descendants("PartNumber").Select(item => item.Value).FirstOrDefault();
                    po.Description = itemData.Descendants("Description").Select(item => item.Value).FirstOrDefault();
                    po.Quantity = itemData.Descendants("Quantity").Select(item => item.Value).FirstOrDefault();
                    po.QuantityFulfilled = itemData.Descendants("QuantityFulfilled").Select(item => item.Value).FirstOrDefault();
                    po.QuantityPicked = itemData.Descendants("QuantityPicked").Select(item => item.Value).FirstOrDefault();
                    po.UOMCode = itemData.Descendants("UOMCode").Select(item => item.Value).FirstOrDefault();
                    po.VendorPartNum = itemData.Descendants("VendorPartNum").Select(item => item.Value).FirstOrDefault();
                    po.ItemType = itemData.Descendants("ItemType").Select(item => item.Value).FirstOrDefault();
                    // This is scoped to the item, so it reads the item's own Status, which is
                    // separate from the order Status set above.
                    po.PurchaseOrderItemStatus = itemData.Descendants("Status").Select(item => item.Value).FirstOrDefault();
                    po.Note = itemData.Descendants("Note").Select(item => item.Value).FirstOrDefault();
                    po.UnitCost = itemData.Descendants("UnitCost").Select(item => item.Value).FirstOrDefault();
                   po.ScheduledFulfillmentDate = itemData.Descendants("ScheduledFulfillmentDate").Select(item => item.Value).FirstOrDefault();
                }
            }
            // The shared po object is returned only after a match; otherwise the partly filled
            // object, which holds at most StatusCode, is dropped.
            if (isPODataFound) return po; else return null;
        }

        /// <summary>
        /// Writes property values into the profile's attributes by name. An attribute whose
        /// DisplayName matches no case keeps its current value, and duplicate display names all get
        /// the same value.
        /// </summary>
        public void FillProfile(AldenoProfile profile)
        {
            // Any exception, for example a null Attributes list or a failing Value setter, ends
            // the loop and is discarded. Attributes set before that point keep their new values,
            // and the rest keep their old ones.
            try
            {
                foreach (AldenoAttribute att in profile.Attributes)
                {
                    // Switch on a string compares with exact, case-sensitive equality, so "number"
                    // or "Vendor Name" would not match. A null DisplayName matches no case.
                    switch (att.DisplayName)
                    {
                        case "Number":
                            att.Value = this.Number;
                            break;
                        case "Status":
                            att.Value = this.Status;
                            break;
                        case "Buyer":
                            att.Value = this.Buyer;
                            break;
                        case "CreatedDate":
                            att.Value = this.CreatedDate;
                            break;
                        case "FirstShipDate":
                            att.Value = this.FirstShipDate;
                            break;
                        case "ShippingCost":
                            att.Value = this.ShippingCost;
                            break;
                        case "ShippingTerms":
                            att.Value = this.ShippingTerms;
                            break;
                        case "PaymentTerms":
                            att.Value = this.PaymentTerms;
                            break;
                        case "FOB":
                            att.Value = this.FOB;
                            break;
                        case "VendorName":
                            att.Value = this.VendorName;
                            break;
                        case "VendorAddress":
                            att.Value = this.VendorAddress;
                            break;
                        case "VendorCity":
                            att.Value = this.VendorCity;
                            break;
                        case "VendorState":
                            att.Value = this.VendorState;
                            break;
                        case "VendorZip":
                            att.Value = this.VendorZip;
                            break;
                        case "VendorCountry":
                            att.Value = this.VendorCountry;
                            break;
                        case "ShippingName":
                            att.Value = this.ShippingName;
                            break;
                        case "ShippingAddress":
                            att.Value = this.ShippingAddress;
                            break;
                        case "ShippingCity":
                            att.Value = this.ShippingCity;
                            break;
                        case "ShippingState":
                            att.Value = this.ShippingState;
                            break;
                        case "ShippingZip":
                            att.Value = this.ShippingZip;
                            break;
                        case "ShippingCountry":
                            att.Value = this.ShippingCountry;
                            break;
                        case "PartNumber":
                            att.Value = this.PartNumber;
                            break;
                        case "Description":
                            att.Value = this.Description;
                            break;
                        case "Quantity":
                            att.Value = this.Quantity;
                            break;
                        case "QuantityFulfilled":
                            att.Value = this.QuantityFulfilled;
                            break;
                        case "QuantityPicked":
                            att.Value = this.QuantityPicked;
                            break;
                        case "UOMCode":
                            att.Value = this.UOMCode;
                            break;
                        case "VendorPartNum":
                            att.Value = this.VendorPartNum;
                            break;
                        case "ItemType":
                            att.Value = this.ItemType;
                            break;
                        // The item status is exposed under the name PurchaseOrderItemStatus, which
                        // keeps it apart from the order-level Status attribute.
                        case "PurchaseOrderItemStatus":
                            att.Value = this.PurchaseOrderItemStatus;
                            break;
                        case "Note":
                            att.Value = this.Note;
                            break;
                        case "UnitCost":
                            att.Value = this.UnitCost;
                            break;
                        // A property Parse never set is null and is written as null, which clears
                        // any value the attribute had before.
                        case "ScheduledFulfillmentDate":
                            att.Value = this.ScheduledFulfillmentDate;
                            break;
                    }
                }
            }
            catch
            {}
        }
    }
}
