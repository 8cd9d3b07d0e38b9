using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data.SQLite;
using weldeRel.Data;
using weldeRel.Ext;

namespace e4Classes
{
    /// <summary>
    /// Provides information about a search drawer action.
    /// </summary>
    public class SearchDrawerCommand
    {
        private const string SearchTextTag = "searchtext";
        private const string CabinetNameTag = "cabinetname";

        public SearchDrawerCommand()
        {
            this.CabinetName = string.Empty;
            this.CUID = 0;
            this.SearchText = string.Empty;
        }

        /// <summary>
        /// Constructs a new <see cref="SearchDrawerCommand"/>.
        /// </summary>
        /// <param name="xml">An XML element containing drawer action information.</param>
        public SearchDrawerCommand(XElement xml)
            : this()
        {
            this.LoadXML(xml);
        }

        /// <summary>
        /// Constructs a new <see cref="SearchDrawerCommand"/>.
        /// </summary>
        /// <param name="xml">An XML string containing drawer action information.</param>
        public SearchDrawerCommand(string xml) : this(XElement.Parse(XElementExt.LowerCaseTags(xml))) { }

        /// <summary>
        /// An unknown cabinet name resets CUID to 0 and never returns an error.
        /// </summary>
        public string LoadCabinets(List<AldenoCabinet> cabinets)
        {
            AldenoCabinet targetCabinet = cabinets.Find(c => string.Compare(c.Name, this.CabinetName, true) == 0);
            if (targetCabinet != null)
            {
                this.CUID = targetCabinet.CabinetID;
            }
            else
            {
                this.CUID = 0;
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads information about a drawer action from an XML element.
        /// </summary>
        /// <param name="xml">The XML element containing drawer action information.</param>
        /// <returns>An error message, empty string if successful.</returns>
        public string LoadXML(XElement xml)
        {
            XElement cabinetNameElement = xml.ElementExt(CabinetNameTag, true);
            XElement searchTextElement = xml.ElementExt(SearchTextTag, true);
            XElement CUIDElement = xml.ElementExt("CUID", true);

            /* Read search text */
            if (searchTextElement != null)
            {
                this.SearchText = searchTextElement.Value;
            }
            else
            {
                return "ClientAPISearchDrawerErrorText";
            }

            /* Read cabinet name */
            if (cabinetNameElement != null)
            {
                this.CabinetName = cabinetNameElement.Value;
            }

            /* Read CUID */
            if (CUIDElement != null)
            {
                // A CUID element overrides the default; a non-numeric value makes Int64.Parse
                // throw out of LoadXML.
                this.CUID = Int64.Parse(CUIDElement.Value);
            }

            return string.Empty;
        }

        /// <summary>
        /// Represents this command as an XElement.
        /// </summary>
        /// <returns>An XElement representing this command (returned as an XElement so tags can be easily inserted where necessary).</returns>
        public XElement ToXMLE()
        {
            XElement x = new XElement("SearchDrawer",
                    new XElement(SearchTextTag, this.SearchText),
                    new XElement(CabinetNameTag, this.CabinetName),
                    new XElement("CUID", this.CUID.ToString())
                );
            return x;
        }

        /// <summary>
        /// Represents this command as an XML string.
        /// </summary>
        /// <returns>An XML string representing this command.</returns>
        public string ToXML()
        {
            return ToXMLE().ToString();
        }

        public string CabinetName { get; set; }
        public long CUID { get; set; }
        public string SearchText { get; set; }
    }
}
