using System;
using System.Linq;
using System.Xml.Linq;

namespace weldeRel.Data.Evrinix
{
    /// <summary>
    /// A billing organization at Evrinix with the counties it can record in. The user settings
    /// keep these as SimplifFileInfo elements (ToXML / ParceEvriNixInfoXml), stamped with when
    /// they were fetched (Freshness).
    /// </summary>
    public class EvriNixInfo
    {
        private EvriNixInfo()
        {
            Freshness = DateTime.Now;
            Counties = string.Empty;
        }

        /// <summary>
        /// From one organization ("list" element) of the organizations answer: its id and name.
        /// </summary>
        public EvriNixInfo(XElement organization)
            : this()
        {
            SubmitterID = ValueOf(organization, "id");
            DisplayName = ValueOf(organization, "name");
        }

        public string SubmitterID { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// When the counties were fetched from Evrinix.
        /// </summary>
        public DateTime Freshness { get; set; }

        /// <summary>
        /// The CountyList element, as text.
        /// </summary>
        public string Counties { get; set; }

        /// <summary>
        /// The state and county offered first for this organization.
        /// </summary>
        public string DefaultState { get; set; }

        public string DefaultCountie { get; set; }

        public XElement CountiesXElement
        {
            get { return string.IsNullOrEmpty(Counties) ? new XElement("CountyList") : XElement.Parse(Counties); }
        }

        public XElement ToXML()
        {
            return new XElement("SimplifFileInfo",
                new XElement("SubmitterID", SubmitterID ?? string.Empty),
                new XElement("DisplayName", DisplayName ?? string.Empty),
                new XElement("Freshness", Freshness.Ticks),
                new XElement("DefaultState", DefaultState ?? string.Empty),
                new XElement("DefaultCountie", DefaultCountie ?? string.Empty),
                new XElement("Counties", CountiesXElement));
        }

        public static EvriNixInfo ParceEvriNixInfoXml(XElement el)
        {
            EvriNixInfo info = new EvriNixInfo();
            info.SubmitterID = el.Element("SubmitterID").Value;
            info.DisplayName = el.Element("DisplayName").Value;
            info.Freshness = new DateTime(long.Parse(el.Element("Freshness").Value));
            info.DefaultState = (string)el.Element("DefaultState");
            info.DefaultCountie = (string)el.Element("DefaultCountie");
            XElement counties = el.Element("Counties");
            info.Counties = counties != null && counties.HasElements ? counties.Elements().First().ToString() : string.Empty;
            return info;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        private static string ValueOf(XElement el, string name)
        {
            XElement child = el.Element(name);
            if (child != null)
                return child.Value;
            XAttribute attribute = el.Attribute(name);
            return attribute != null ? attribute.Value : string.Empty;
        }
    }
}
