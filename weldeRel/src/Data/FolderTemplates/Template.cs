/*
 * Holds folder templates, groups them into libraries, and turns template XML into a tree of
 * folders to apply. A library's ToXml writes each template's toXml2 output under a Templates
 * element. The library's string constructor reads every Template element back through Template's
 * own XML constructor, so ids are not carried by the XML. TemplateApplyNode walks folder elements
 * recursively and merges same-named folders from several templates, recording for each template id
 * where each node came from. ALDENODateHandler is a regex match callback that expands a [date]
 * token using the current date.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using weldeRel.Ext;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using weldeRel.Classes;

namespace weldeRel.Data.FolderTemplates
{
	/// <summary>
	/// The private fields carry the DataMember attributes, so the contract serializes the backing
	/// fields directly rather than the properties.
	/// </summary>
	[Serializable]
	[DataContract(Name = "Template", Namespace = "ServerTasks")]
	public class Template : ICloneable, IComparable
	{
		#region Data Members

		[DataMember]
		private Int64	_tid;
		[DataMember]
		private string	_name;
		[DataMember]
		private string	_data;
		[DataMember]
		private Int64	_library;
		[DataMember]
		private bool	_deleted;
		[DataMember]
		private int		_creationType;
		#endregion
		/// <summary>
		/// A static, writable field: changing it affects every template created afterwards by the
		/// parameterless constructor.
		/// </summary>
		public static string DefaultName = "New Template";

		#region Initializers
		/// <summary>
		/// This will only process template xml format.  Library is to be set by the caller if needed.
		/// </summary>
		public Template(string theXml)
		{
			// Malformed XML throws here. A missing name, data or creationType element throws a
			// NullReferenceException when its Value is read.
			XDocument doc = XDocument.Parse(theXml);

			_name = doc.Root.Element("name").Value;
			// Only the first child node of data is kept, as markup text. toXml2 later parses this
			// text back as a single element.
			_data = doc.Root.Element("data").FirstNode.ToString();
            // creationType must be an integer string, or int.Parse throws a FormatException.
            _creationType = int.Parse(doc.Root.Element("creationType").Value);
            _library = -1;// library is set by the caller
            _tid = -1;//tid is set by the caller
            _deleted = false; //set to true when being removed
		}
		
		public Template(Int64 iTID, string iTName, string iTContent, Int64 iLibrary, bool iDeleted, int iCreationType)
		{
			_tid	    = iTID;
			_name	    = iTName;
			_data	    = iTContent;
			_library    = iLibrary;
			_deleted    = iDeleted;
            _creationType = iCreationType;
		}
		public Template()
		{
			_tid		= -1;
			_name		= DefaultName;
			_data		= string.Empty;
			_library	= -1;
			_deleted	= false;			
			_creationType	= 0;
		}

		#endregion initializers
		
		#region properties
		public Int64 TID
		{
			get { return _tid; }
			set { _tid = value; }
		}
		[System.Reflection.Obfuscation(Exclude = true)]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		public string Content
		{
			get { return _data; }
			set { _data = value; }
		}
		public Int64 Library
		{
			get { return _library; }
			set { _library = value; }
		}
		public bool Deleted
		{
			get { return _deleted; }
			set { _deleted = value; }
		}
        public int CreationType
        {
            get { return _creationType; }
            set { _creationType = value; }
        }
        /// <summary>
        /// Not a data member, so it is neither serialized nor copied by Clone.
        /// </summary>
        public Int64 e4Tid { get; set; }
		#endregion properties
		
        public string toXml()
        {
            return toXml2().ToString();
        }
        /// <summary>
        /// XElement.Parse(_data) requires Content to hold exactly one well-formed element. The
        /// default empty Content makes this throw.
        /// </summary>
        public XElement toXml2()
        {
            XDocument doc = new XDocument();
            doc.Add(new XElement("Template",
                         new XElement("name", _name),
                         new XElement("data", XElement.Parse(_data)),
                         new XElement("creationType", _creationType.ToString())
                         )); 
            return doc.Root;
        }

		/// <summary>
		/// The match value includes the [date] and [/date] markers, which are removed first. Month
		/// tokens (Mmmm, mmmm, MMMM, Mmm, mmm, MMM, mm, m) and day tokens (Dddd, dddd, DDDD, Ddd,
		/// ddd, DDD, dd, d) give the name as written, in lower case, in upper case, or as a number.
		/// yyyy and yy give the year. For example, [date]dd/mm/yyyy[/date] becomes a two-digit day,
		/// a two-digit month and a four-digit year joined by hyphens.
		/// </summary>
		public static string ALDENODateHandler(Match inMatch)
		{
            string retVal = inMatch.Value.Replace("[date]", string.Empty).Replace("[/date]", string.Empty);
			DateTime Now = DateTime.Now;


            // Longer tokens are replaced first so that "m" never eats part of "mmmm". Tokens
            // become backtick placeholders, so letters inside names inserted later are not read as
            // tokens.
            string MonthFormattingTokens = retVal.Replace("Mmmm", "`c1`").Replace("mmmm", "`c2`").Replace("MMMM", "`c3`")
                                               .Replace("Mmm", "`c5`").Replace("mmm", "`c6`").Replace("MMM", "`c7`")
                                               .Replace("mm", "`c8`").Replace("m", "`c9`");

            // All day tokens are turned into placeholders before any month name is inserted, so
            // the d in a month name survives.
            string DayFormattingTokens = MonthFormattingTokens.Replace("Dddd", "`p1`").Replace("dddd", "`p2`").Replace("DDDD", "`p3`")
                                                                .Replace("Ddd", "`p4`").Replace("ddd", "`p5`").Replace("DDD", "`p6`")
                                                                .Replace("dd", "`p7`").Replace("d", "`p8`");

			string month = Now.ToString("MMMM");
			string mon = Now.ToString("MMM");
			string mm = Now.ToString("MM");
            // The round trip through int drops the leading zero, so "03" becomes "3" for the
            // single-letter token.
            string m = int.Parse(mm).ToString();
            string MonthFormattingReplaced = DayFormattingTokens.Replace("`c1`", month).Replace("`c2`", month.ToLower()).Replace("`c3`", month.ToUpper())
                                                                 .Replace("`c5`", mon).Replace("`c6`", mon.ToLower()).Replace("`c7`", mon.ToUpper())
                                                                 .Replace("`c8`", mm).Replace("`c9`", m);


            string day = Now.ToString("dddd");
            string dy = Now.ToString("ddd");
			string dd = Now.ToString("dd");
			string d = int.Parse(dd).ToString();
            string DayFormattingReplaced = MonthFormattingReplaced.Replace("`p1`", day).Replace("`p2`", day.ToLower()).Replace("`p3`", day.ToUpper())
                                                              .Replace("`p4`", dy).Replace("`p5`", dy.ToLower()).Replace("`p6`", dy.ToUpper())
                                                              .Replace("`p7`", dd).Replace("`p8`", d);


			string year = Now.ToString("yyyy");
			string yr = Now.ToString("yy");

			retVal = DayFormattingReplaced.Replace("yyyy", year).Replace("yy", yr);
			// Slashes and backslashes both become hyphens, so the result never contains / or \.
			retVal = retVal.Replace('/', '-').Replace('\\', '-');
			return retVal;
		}
		#region IClonable
		/// <summary>
		/// Copies the six serialized fields into a new Template; e4Tid stays 0 in the copy.
		/// </summary>
		public object Clone()
		{
			var val = new Template()
			{
				_creationType = this._creationType,
				_data = this._data,
				_deleted = this._deleted,
				_library = this._library,
				_name = this._name,
				_tid = this._tid
			};
			return val;
		}
		#endregion
		#region ICompariable
		/// <summary>
		/// Orders by TID ascending. An argument that is not a Template throws InvalidCastException,
		/// and null throws NullReferenceException.
		/// </summary>
		public int CompareTo(object comp)  // implementing comparable interface
		{
            Template c = (Template)comp;
            if (this.TID < c.TID)
            {
                return -1;
            }
            return (this.TID > c.TID) ? 1 : 0;
		}
		#endregion
        #region Object
        /// <summary>
        /// Equality uses TID alone, matching the order CompareTo gives.
        /// </summary>
        public override bool Equals(object obj)
        {
            var another = obj as Template;
            if (another == null) return false;

            return another.TID == this.TID;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion Object
    }
	/// <summary>
	/// One folder in a merged tree built from one or more templates. NodePaths gets a templateInfo
	/// entry each time a template contributes this folder.
	/// </summary>
	public class TemplateApplyNode
	{
        public string fName { get; set; }
		private List<XElement>	_nodePaths	= new List<XElement>();
		public List<XElement> NodePaths
		{
			get { return _nodePaths; }
		}
		private List<TemplateApplyNode> _Children = new List<TemplateApplyNode>();
		public List<TemplateApplyNode> Children
		{
			get { return _Children; }
			set { _Children = value; }
		}
        private List<AldenoDocPermissions> permissions = new List<AldenoDocPermissions>();
        public List<AldenoDocPermissions> Permissions
        {
            get { return permissions; }
            set { permissions = value; }
        }
		
		/// <summary>
		/// Recurses into child elements named folder and reads FolderPermission elements into
		/// Permissions. Any other child is ignored.
		/// </summary>
		public TemplateApplyNode(XElement nNode, Int64 tid)
		{
			fName = nNode.GetFolderName();
			string nodePath = nNode.GetElementFolderPath();
			addNodePath(nodePath,tid);
            foreach (XElement fChild in nNode.Nodes())
            {
                if (fChild.Name == "folder")
                {
                    Children.Add(new TemplateApplyNode(fChild, tid));
                }
                else if (fChild.Name == "FolderPermission")
                {
                    ParseFolderPermission(fChild);
                }
            }

		}
        private void ParseFolderPermission(XElement node)
        {
            string userID = node.Attribute("UserId").Value;
            string bitFlagStr = node.Attribute("BitFlag").Value;
            Int64 user_id = 0;
            int bitFlag = 0;
            // An entry whose user id or bit flag does not parse is skipped. A missing attribute
            // throws a NullReferenceException when its Value is read.
            if (Int64.TryParse(userID, out user_id) && int.TryParse(bitFlagStr, out bitFlag))
            {
                var perm = new AldenoDocPermissions(bitFlag);
                perm.UserID = user_id;
                Permissions.Add(perm);
            }
        }
		/// <summary>
		/// Merges another template's version of this folder. It records that template's location
		/// here, then matches each folder child by name and recurses into it, or adds it as a new
		/// child. FolderPermission elements are only read when a node is first built, not when it
		/// is merged.
		/// </summary>
		public void AddChildren(XElement nNode, Int64 tid)
		{
			string nodePath = nNode.GetElementFolderPath();
			addNodePath(nodePath, tid);
			foreach (XElement cNodes in nNode.Elements("folder"))
			{
				// The match ignores case, so an incoming "invoices" merges into an existing
				// "Invoices". If several children match, the first one wins.
				TemplateApplyNode match = Children.Find(delegate(TemplateApplyNode c) { return c.fName.ToLower() == cNodes.GetFolderName().ToLower(); });
				if (match != null)
				{
					match.AddChildren(cNodes, tid);
				}
				else
				{
					Children.Add(new TemplateApplyNode(cNodes, tid));
				}
			}
		}
		
		/// <summary>
		/// The template id goes in the name attribute and the folder path in nodeLocation.
		/// </summary>
		private void addNodePath(string Path, Int64 tid)
		{
			_nodePaths.Add(new XElement("templateInfo", new XAttribute("name", tid), new XAttribute("nodeLocation", Path)));
		}
	}
    [DataContract(Name = "TemplateLibrary", Namespace = "ServerTasks")]
    public class TemplateLibrary : ICloneable, IComparable
    {
        [DataMember]
        private List<Template> _templates = new List<Template>();
        #region DataMembers
        [DataMember]
        private Int64                   _lid;
        [DataMember]
        private string                  _name;
        [DataMember]
        private bool                    _active;
        #endregion
      
        #region Initializers
        /// <summary>
        /// Reads the format that ToXml writes. LID starts at -1, and every Template element at any
        /// depth becomes a template whose TID and Library are -1.
        /// </summary>
        public TemplateLibrary(string theXml)
        {
            XDocument doc = XDocument.Parse(theXml);  
            _lid			= -1;
			// A missing name element throws here and falls back to the TemplateLibraryNameDefault
			// resource.
			try { _name = doc.Root.Element("name").Value;}
			catch (Exception) { _name = ResourceUtility.RetrieveResource("TemplateLibraryNameDefault");}
			// A missing or non-boolean active element leaves the library active.
			try { _active = bool.Parse(doc.Root.Element("active").Value); }
			catch (Exception) { _active = true; }
            foreach(XElement node in doc.Descendants("Template"))
            {
                _templates.Add(new Template(node.ToString()));
            }
        }
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public TemplateLibrary(Int64 lid, string name, bool active)
        {
            _lid = lid;
            _name = name;
            _active = active;
        }
        public TemplateLibrary(Int64 lid, string name, bool active, List<Template> tLib)
        {
            _lid            = lid;
            _name           = name;
            _active         = active; 
            _templates      = tLib;
        }
        public TemplateLibrary()
        {
            _lid        = -1;
            _name       = string.Empty;
            _active     = true;
        }
        
        #endregion
       
        #region Properties
        
		public Int64 LID
        {
            get { return _lid; }
            set { _lid = value; }
        }
        [System.Reflection.Obfuscation(Exclude = true)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }
        public List<Template> Templates
        {
            get { return _templates; }
            set { _templates = value; }
        }
        #endregion  
        #region Send/Get Templates/Chiledren
          
        /// <summary>
        /// Writes the name, active flag and each template's toXml2 output. LID and template ids are
        /// not included.
        /// </summary>
        public XElement ToXml2()
        {
            XDocument doc = new XDocument(
                            new XElement("lib", 
                                new XElement("name", _name),
                                new XElement("active", _active)
                                )
                            );

			XElement templates = new XElement("Templates");
			foreach (Template t in _templates)
			{
				templates.Add(t.toXml2());
			}
            doc.Root.Add(templates);
            return doc.Root;        
        }      
        public string ToXml()
        {
			return ToXml2().ToString();            
        }

		#endregion
		
		#region ICloneable
		/// <summary>
		/// This is a deep copy method
		/// </summary>
		public object Clone()
		{
			// Round-trips through ToXml and the XML constructor, so the copy holds new Template
			// objects. Only the library name and active flag, and each template's name, data and
			// creation type, survive; LID, every TID and Library come back as -1, and Deleted
			// comes back false.
			TemplateLibrary deepCopy = new TemplateLibrary(this.ToXml());
			return deepCopy;
		}
		#endregion
		#region IComparable
		/// <summary>
		/// The as cast yields null for a null or non-library argument, and reading c.LID then
		/// throws a NullReferenceException. Otherwise this orders by LID ascending.
		/// </summary>
		public int CompareTo(object comp)  // implementing comparable interface
		{
			TemplateLibrary c = comp as TemplateLibrary;
			if (this.LID < c.LID)
			{
				return -1;
			}
			return (this.LID > c.LID) ? 1 : 0;
		}
		#endregion
        #region Object
        /// <summary>
        /// Equality uses LID alone, so two unsaved libraries at -1 are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var another = obj as TemplateLibrary;
            if (another == null) return false;

            return another.LID == this.LID;
        }     
        #endregion Object
    }
}
