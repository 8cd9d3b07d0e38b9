/*
 * Holds the criteria of a saved document search and converts them to and from an XML string with a
 * "searchMeta" root. The parameterless constructor fills defaults through SetupCleanSearch, which
 * ends by serializing those defaults into SearchXML. The XML constructor and Clone fill SearchXML
 * first and then rebuild every property from it through SetupSearchFromXML. ToXML and
 * SetupSearchFromXML must agree on element names, since the reader looks each one up by name. Any
 * failure while reading drops all state back to the clean defaults rather than leaving a
 * half-filled search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using weldeRel.Data.Profiling;

namespace weldeRel.Data
{
	/// <summary>
	/// Name and Namespace appear in the serialized data contract, so both ends of an exchange have
	/// to use the same values.
	/// </summary>
	[DataContract(Name = "AldenoSearch", Namespace = "ServerTasks")]
	public class AldenoSearch
	{
        #region Properties

        [DataMember]
		public long SearchID { get; set; }
		
        [DataMember]
		public string SearchName { get; set; }
		
        #region General Properties

        [DataMember]
		public bool AllDates { get; set; }

        [DataMember]
		public DateTime StartDate { get; set; }

        [DataMember]
		public DateTime EndDate { get; set; }

        [DataMember]
		public long DateTypeID { get; set; }
		
        [DataMember]
		public string TextInName { get; set; }

        [DataMember]
		public string QuickSearchCriteria { get; set; }

        #endregion

        #region Documents

        [DataMember]
		public bool IncludeDrawers { get; set; }

        [DataMember]
		public bool IncludeFolders { get; set; }

        [DataMember]
		public bool IncludeFiles { get; set; }

        [DataMember]
		public string TextInFiles { get; set; }

        /// <summary>
        /// ToXML writes one ID child per entry under "Cabinets"; for example {3, 7} becomes two ID
        /// elements holding 3 and 7, and these read back in that order.
        /// </summary>
        [DataMember]
		public List<long> CabinetIDs { get; set; }

        [DataMember]
		public long CabinetID { get; set; }

        [DataMember]
		public long DocID { get; set; }
		
        #endregion

        #region Document Trail

        [DataMember]
		public List<long> UserIDs { get; set; }

        [DataMember]
		public long UserTypeID { get; set; }
		
        #endregion

        #region Profiling

        /// <summary>
        /// Only ProfileID, DisplayName and attributes with a non-empty Value survive a round trip
        /// through SearchXML.
        /// </summary>
        [DataMember]
		public AldenoSearchProfile Profile { get; set; }
		
        #endregion

        /// <summary>
        /// Setting the other properties does not update this string; call ToXML to get XML that
        /// matches the current values.
        /// </summary>
        [DataMember]
		public string SearchXML { get; set; }

        #region Options

        [DataMember]
		public bool ExpandDates { get; set; }

        [DataMember]
		public bool ExpandDocuments { get; set; }

        [DataMember]
		public bool ExpandUsers { get; set; }

        [DataMember]
		public bool ExpandProfiles { get; set; }

        [DataMember]
		public string TextInAll { get; set; }
		
        #endregion

        #endregion

        #region Constructors

        public AldenoSearch()
		{
			this.SetupCleanSearch();
		}

		/// <summary>
		/// If searchXML is null, malformed or lacks any expected element, the search is reset to
		/// defaults, which also puts SearchID back to -1 and replaces SearchXML with the default
		/// XML.
		/// </summary>
		public AldenoSearch(string searchXML, long searchID)
		{
			this.SearchXML = searchXML;
			this.SearchID = searchID;
			this.SetupSearchFromXML();
		}

        /// <summary>
        /// Copies by writing this search to XML and parsing it back, so the ID lists in the copy
        /// are new instances.
        /// </summary>
        public AldenoSearch Clone()
        {
            AldenoSearch result = new AldenoSearch()
            {
                SearchXML = this.ToXML(),
                SearchID = this.SearchID
            };
            // The initializer runs after the parameterless constructor has filled defaults, so
            // this parse overwrites those defaults with the copied values.
            result.SetupSearchFromXML();
            // Assigned after the parse, so the clone shares this same Profile object, including
            // any attributes with empty values that ToXML dropped.
            result.Profile = this.Profile;
            return result;
        }

        #endregion

        #region Methods

        #region Private Methods

        private void SetupCleanSearch()
		{
            this.SearchID = -1;
            this.SearchName = string.Empty;
            this.AllDates = true;
            this.StartDate = DateTime.Today;
            this.EndDate = DateTime.Today;
            this.DateTypeID = 0;
            this.TextInName = string.Empty;
            this.IncludeDrawers = false;
            this.IncludeFolders = false;
            this.IncludeFiles = false;
            this.TextInFiles = string.Empty;
            this.UserTypeID = 0;
            this.CabinetIDs = new List<long>();
            this.CabinetID = 0;
            this.DocID = 0;
            this.UserIDs = new List<long>();
            this.Profile = new AldenoSearchProfile();
            this.ExpandDates = true;
            this.ExpandDocuments = true;
            this.ExpandUsers = true;
            this.ExpandProfiles = true;
            this.TextInAll = string.Empty;
            // Must stay last, because ToXML reads every field, including the lists and Profile
            // that the lines above have just set.
            this.SearchXML = this.ToXML();
		}

		/// <summary>
		/// Every element is required: a missing one makes Element return null and the Value access
		/// throw, which the catch turns into a full reset.
		/// </summary>
		private void SetupSearchFromXML()
		{
			XDocument doc = null;
			try
			{
				doc = XDocument.Parse(this.SearchXML);
				this.SearchName = doc.Root.Element("SearchName").Value;
      
				// bool.ToString in ToXML writes "True" or "False", which Convert.ToBoolean
				// accepts.
				this.AllDates = Convert.ToBoolean(doc.Root.Element("AllDates").Value);
                // Dates are stored as tick counts, so the value round-trips exactly, though the
                // rebuilt DateTime has Unspecified kind.
                this.StartDate = new DateTime(long.Parse(doc.Root.Element("StartDate").Value));
                this.EndDate = new DateTime(long.Parse(doc.Root.Element("EndDate").Value));
				this.DateTypeID = long.Parse(doc.Root.Element("DateTypeID").Value);
				this.TextInName = doc.Root.Element("TextInName").Value;
				
				this.IncludeDrawers = Convert.ToBoolean(doc.Root.Element("IncludeDrawers").Value);
				this.IncludeFolders = Convert.ToBoolean(doc.Root.Element("IncludeFolders").Value);
				this.IncludeFiles = Convert.ToBoolean(doc.Root.Element("IncludeFiles").Value);
				this.TextInFiles = doc.Root.Element("TextInFiles").Value;

                // Each child of Cabinets is parsed as a long regardless of its element name; a
                // single non-numeric value aborts the whole load.
                this.CabinetIDs = doc.Root.Element("Cabinets").Elements().ToList<XElement>().ConvertAll<long>(c => { return long.Parse(c.Value); });
                this.CabinetID = long.Parse(doc.Root.Element("CabinetID").Value);
                this.DocID = long.Parse(doc.Root.Element("DocID").Value);
				
				this.UserTypeID = long.Parse(doc.Root.Element("UserTypeID").Value);
				this.UserIDs = doc.Root.Element("Users").Elements().ToList<XElement>().ConvertAll<long>(u => { return long.Parse(u.Value); });

				// Builds a new profile from the XML that is not linked to any earlier Profile
				// object.
				this.Profile = new AldenoSearchProfile()
				{
					ProfileID = long.Parse(doc.Root.Element("Profile").Element("ID").Value),
					DisplayName = doc.Root.Element("Profile").Element("DisplayName").Value,
					Attributes = doc.Root.Element("Profile").Element("Attributes").Elements().ToList<XElement>().
						ConvertAll<AldenoAttribute>(a => { return new AldenoAttribute(long.Parse(a.Element("ID").Value), 
							a.Element("Value").Value); })
				};

				this.ExpandDates = Convert.ToBoolean(doc.Root.Element("ExpandDates").Value);
				this.ExpandDocuments = Convert.ToBoolean(doc.Root.Element("ExpandDocuments").Value);
				this.ExpandUsers = Convert.ToBoolean(doc.Root.Element("ExpandUsers").Value);
				this.ExpandProfiles = Convert.ToBoolean(doc.Root.Element("ExpandProfiles").Value);
				this.TextInAll = doc.Root.Element("TextInAll").Value;
			}
			catch (Exception) { this.SetupCleanSearch(); }
		}

        /// <summary>
        /// Reads only the Profile part of SearchXML and returns an empty profile if parsing fails;
        /// it does not change this instance.
        /// </summary>
        public AldenoSearchProfile ProfileFromXML()
        {
            XDocument doc = null;
            try
            {
                doc = XDocument.Parse(this.SearchXML);
                return new AldenoSearchProfile()
                {
                    ProfileID = long.Parse(doc.Root.Element("Profile").Element("ID").Value),
                    DisplayName = doc.Root.Element("Profile").Element("DisplayName").Value,
                    Attributes = doc.Root.Element("Profile").Element("Attributes").Elements().ToList<XElement>().
                        ConvertAll<AldenoAttribute>(a => { return new AldenoAttribute(long.Parse(a.Element("ID").Value),
                            a.Element("Value").Value); })
                };
            }
            catch (Exception) { return new AldenoSearchProfile(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns an empty string if building the document throws, for example when a list or
        /// Profile is null.
        /// </summary>
        public string ToXML()
        {
            try
            {
                // Elements are written in a different order than SetupSearchFromXML reads them,
                // which works because reading is by name. Attributes with an empty Value are left
                // out, so reading the XML back yields only the attributes that carry a value.
                return new XDocument(new XElement("searchMeta",
                        new XElement("SearchName", this.SearchName),
                        new XElement("AllDates", this.AllDates.ToString()),
                        new XElement("StartDate", this.StartDate.Ticks),
                        new XElement("EndDate", this.EndDate.Ticks),
                        new XElement("DateTypeID", this.DateTypeID),
                        new XElement("TextInName", this.TextInName),
                        new XElement("IncludeDrawers", this.IncludeDrawers.ToString()),
                        new XElement("IncludeFolders", this.IncludeFolders.ToString()),
                        new XElement("IncludeFiles", this.IncludeFiles.ToString()),
                        new XElement("TextInFiles", this.TextInFiles),
                        new XElement("UserTypeID", this.UserTypeID),
                        new XElement("CabinetID", this.CabinetID),
                        new XElement("DocID", this.DocID),
                        new XElement("Cabinets", this.CabinetIDs.ConvertAll<XElement>(c => { return new XElement("ID", c); })),
                        new XElement("Users", this.UserIDs.ConvertAll<XElement>(u => { return new XElement("ID", u); })),
                        new XElement("Profile", new XElement("ID", this.Profile.ProfileID), new XElement("DisplayName", this.Profile.DisplayName),
                            new XElement("Attributes", this.Profile.Attributes.FindAll(a => { return a.Value != string.Empty; }).ConvertAll<XElement>(a => 
                            { return new XElement("Attribute", new XElement("ID", a.AttributeID), new XElement("Value", a.Value)); }))),
                        new XElement("ExpandDates", this.ExpandDates.ToString()),
                        new XElement("ExpandDocuments", this.ExpandDocuments.ToString()),
                        new XElement("ExpandUsers", this.ExpandUsers.ToString()),
                        new XElement("ExpandProfiles", this.ExpandProfiles.ToString()),
                        new XElement("TextInAll", this.TextInAll))).ToString();
            }
            catch { return string.Empty; }
        }
		
        #endregion
		
		#endregion
	}
}
