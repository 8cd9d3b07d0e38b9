/*
 * Holds vendor details read from an XML response and copies them into a profile's attributes.
 * Parse pulls the status code, the vendor fields and the default address into a new Vendor,
 * returning null when there is no Vendor element. FillProfile then matches each profile attribute
 * by DisplayName and assigns the corresponding string. All values stay strings exactly as found in
 * the XML, including CreditLimit.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Data.Profiling;

namespace weldeRel.Classes.Integrations.Fishbowl
{
    public class Vendor
    {
        public string Name { get; set; }
        public string PaymentTerms { get; set; }
        public string ShipTerms { get; set; }
        public string Status { get; set; }
        public string CreditLimit { get; set; }
        public string Note { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string StatusCode { get; set; }

        /// <summary>
        /// Returns null when the response has no Vendor element; StatusCode is read before that
        /// check and stays null when the VendorGetRs element or statusCode attribute is missing.
        /// </summary>
        public static Vendor Parse(string xml)
        {
            Vendor vendor = new Vendor();

            // XElement.Parse throws on malformed input, and nothing in this method catches it.
            XElement xmlElement = XElement.Parse(xml);
            var vendorResponse = xmlElement.Descendants("VendorGetRs").FirstOrDefault();
            vendor.StatusCode = vendorResponse == null ? null : (string)vendorResponse.Attribute("statusCode");
            var nodeVendor = xmlElement.Descendants("Vendor").FirstOrDefault();
            if (nodeVendor != null)
            {
                // Each field lookup searches Vendor's descendants at any depth and keeps the first
                // match in document order, giving null when there is none.
                vendor.Name = nodeVendor.Descendants("Name").Select(item => item.Value).FirstOrDefault();
                vendor.PaymentTerms = nodeVendor.Descendants("DefPaymentTerms").Select(item => item.Value).FirstOrDefault();
                vendor.ShipTerms = nodeVendor.Descendants("DefShipTerms").Select(item => item.Value).FirstOrDefault();
                vendor.Status = nodeVendor.Descendants("Status").Select(item => item.Value).FirstOrDefault();
                vendor.CreditLimit = nodeVendor.Descendants("CreditLimit").Select(item => item.Value).FirstOrDefault();
                vendor.Note = nodeVendor.Descendants("Note").Select(item => item.Value).FirstOrDefault();
                XElement nodeAdresses = nodeVendor.Descendants("Addresses").Select(item => item).FirstOrDefault();
                // Addresses must exist inside Vendor: FirstOrDefault returns null otherwise, and
                // calling Elements on it throws.
                foreach (var address in nodeAdresses.Elements("Address"))
                {
                    // Only an address whose Default text is exactly "true" is used. With several
                    // such addresses each overwrites the previous one, so the last wins; with
                    // none, the address fields stay null.
                    if (address.Descendants("Default").Select(item => item.Value).FirstOrDefault() == "true")
                    {
                        vendor.Address = address.Descendants("Street").Select(item => item.Value).FirstOrDefault();
                        vendor.City = address.Descendants("City").Select(item => item.Value).FirstOrDefault();
                        // State and Country take the Name nested under their element, not the
                        // element's own text.
                        vendor.State = address.Descendants("State").Descendants("Name").Select(item => item.Value).FirstOrDefault();
                        vendor.Zip = address.Descendants("Zip").Select(item => item.Value).FirstOrDefault();
                        vendor.Country = address.Descendants("Country").Descendants("Name").Select(item => item.Value).FirstOrDefault();
                    }
                }
                // The vendor is returned even when no default address was found.
                return vendor;
            }
            return null;
        }

        public void FillProfile(AldenoProfile profile)
        {
            // Any exception thrown while iterating or assigning is swallowed. Attributes assigned
            // before it keep their new values, and the rest stay unchanged.
            try
            {
                // Attributes are matched by DisplayName with a case-sensitive comparison. Names
                // not listed fall to default and keep their value, and StatusCode is not copied.
                foreach (var attr in profile.Attributes)
                {
                    switch (attr.DisplayName)
                    {
                        case "Name":
                            attr.Value = this.Name;
                            break;
                        case "PaymentTerms":
                            attr.Value = this.PaymentTerms;
                            break;
                        case "ShipTerms":
                            attr.Value = this.ShipTerms;
                            break;
                        case "Status":
                            attr.Value = this.Status;
                            break;
                        case "CreditLimit":
                            attr.Value = this.CreditLimit;
                            break;
                        case "Note":
                            attr.Value = this.Note;
                            break;
                        case "Address":
                            attr.Value = this.Address;
                            break;
                        case "City":
                            attr.Value = this.City;
                            break;
                        case "State":
                            attr.Value = this.State;
                            break;
                        case "Zip":
                            attr.Value = this.Zip;
                            break;
                        case "Country":
                            attr.Value = this.Country;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch { }
        }
    }

}
