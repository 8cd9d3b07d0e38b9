using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.Util;

namespace selnoTo
{
    /// <summary>
    /// The QuickBooks records the add-in hands over (qbXML holding one &lt;{Item}Ret&gt; element,
    /// such as BillRet or CustomerRet): reads their ids and profile values, and keeps the links
    /// between QuickBooks records and documents on the server.
    /// </summary>
    public class QuickBooksManager
    {
        private static QuickBooksManager _instance;

        /// <summary>
        /// The list records (customers, employees, vendors) carry a ListID; all others are
        /// transactions with a TxnID.
        /// </summary>
        private static readonly string[] ListItemNames = { "Customer", "Employee", "Vendor" };

        public static QuickBooksManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new QuickBooksManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The QuickBooks id of the record: its ListID or TxnID, or an empty string when the XML
        /// holds no such record.
        /// </summary>
        public string ParseQuickBooksItemId(string itemName, string itemXml)
        {
            XElement item = GetItemElement(itemName, itemXml);
            if (item == null)
            {
                return string.Empty;
            }
            string idTag = ListItemNames.Contains(itemName, StringComparer.OrdinalIgnoreCase) ? "ListID" : "TxnID";
            XElement id = item.Element(idTag);
            return id != null ? id.Value : string.Empty;
        }

        /// <summary>
        /// The server's QuickBooks profile for this kind of record, with each attribute's value
        /// read from the record. An attribute takes the value of the record field named like it
        /// (spaces left out, any case); a reference field (VendorRef, CustomerRef...) gives its
        /// FullName. When the server has no profile for the kind, the profile holds one attribute
        /// per field of the record.
        /// </summary>
        public AldenoProfile ParseQuickBooksItem(string itemName, string itemXml)
        {
            AldenoProfile serverProfile = null;
            try
            {
                using (var client = ServerTaskClientExt.GetServerTaskClient())
                {
                    List<AldenoProfile> profiles = client.DocGetQuickBooksProfiles();
                    if (profiles != null)
                    {
                        serverProfile = profiles.Find(p => p.DisplayName != null
                            && p.DisplayName.Replace(" ", string.Empty).IndexOf(itemName, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Getting the QuickBooks profiles");
            }
            return ParseQuickBooksItem(itemName, itemXml, serverProfile);
        }

        internal AldenoProfile ParseQuickBooksItem(string itemName, string itemXml, AldenoProfile serverProfile)
        {
            XElement item = GetItemElement(itemName, itemXml);
            Dictionary<string, string> fields = GetFields(item);

            AldenoProfile profile;
            if (serverProfile != null)
            {
                profile = serverProfile.Clone();
                foreach (AldenoAttribute attribute in profile.Attributes)
                {
                    string value;
                    if (attribute.DisplayName != null && fields.TryGetValue(Normalize(attribute.DisplayName), out value))
                    {
                        attribute.Value = value;
                    }
                }
            }
            else
            {
                profile = new AldenoProfile { DisplayName = itemName };
                foreach (var field in fields)
                {
                    profile.Attributes.Add(new AldenoAttribute { DisplayName = field.Key, Value = field.Value });
                }
            }
            return profile;
        }

        /// <summary>
        /// The name of the drawer made for a customer, employee or vendor: its full name or name,
        /// else its company name, else "Last, First".
        /// </summary>
        public static string CreateDrawerName(AldenoProfile profile)
        {
            if (profile == null)
            {
                return string.Empty;
            }
            Func<string, string> value = name =>
            {
                AldenoAttribute attribute = profile.Attributes.Find(a => a.DisplayName != null && Normalize(a.DisplayName) == name);
                return attribute != null && attribute.Value != null ? attribute.Value.Trim() : string.Empty;
            };

            foreach (string name in new[] { "fullname", "name", "companyname" })
            {
                string drawerName = value(name);
                if (!string.IsNullOrEmpty(drawerName))
                {
                    return drawerName;
                }
            }

            string lastName = value("lastname");
            string firstName = value("firstname");
            if (!string.IsNullOrEmpty(lastName) && !string.IsNullOrEmpty(firstName))
            {
                return lastName + ", " + firstName;
            }
            return lastName + firstName;
        }

        /// <summary>
        /// Links the QuickBooks record to the document or drawer.
        /// </summary>
        public void SaveQuickBooksLink(string quickBooksItemId, long docId)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                client.DocSaveQuickBooksLink(new List<string> { quickBooksItemId }, docId);
            }
        }

        /// <summary>
        /// The document or drawer linked to the QuickBooks record; zero or less when none is.
        /// </summary>
        public long GetQuickBooksLink(string quickBooksItemId)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                return client.DocGetQuickBooksLink(quickBooksItemId);
            }
        }

        private static XElement GetItemElement(string itemName, string itemXml)
        {
            if (string.IsNullOrEmpty(itemXml) || string.IsNullOrEmpty(itemName))
            {
                return null;
            }
            XElement root = XElement.Parse(itemXml);
            string retTag = itemName + "Ret";
            return root.DescendantsAndSelf().FirstOrDefault(e => string.Equals(e.Name.LocalName, retTag, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The record's fields by normalized name: its plain fields, and the FullName of its
        /// reference fields under the name without "Ref".
        /// </summary>
        private static Dictionary<string, string> GetFields(XElement item)
        {
            var fields = new Dictionary<string, string>();
            if (item == null)
            {
                return fields;
            }
            foreach (XElement field in item.Elements())
            {
                string name = field.Name.LocalName;
                if (!field.HasElements)
                {
                    fields[Normalize(name)] = field.Value;
                }
                else if (name.EndsWith("Ref", StringComparison.Ordinal) && field.Element("FullName") != null)
                {
                    fields[Normalize(name.Substring(0, name.Length - 3))] = field.Element("FullName").Value;
                }
            }
            return fields;
        }

        private static string Normalize(string name)
        {
            return name.Replace(" ", string.Empty).ToLowerInvariant();
        }
    }
}
