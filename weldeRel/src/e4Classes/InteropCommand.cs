using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.Serialization;
using weldeRel;
using weldeRel.Data;
using weldeRel.Commands;
using weldeRel.Util;
using weldeRel.Ext;
using Data = weldeRel.Data;

namespace e4Classes
{
    /// <summary>
    /// Data contract for a command that finds a drawer in a named cabinet and may create it or
    /// update its fields; parsing returns an error key string instead of throwing for most bad
    /// input.
    /// </summary>
    [DataContract(Name = "OpenDrawerCommand", Namespace = "ServerTasks")]
    public class OpenDrawerCommand : DrawerActionBase
    {
        private const string OpenDrawerCreateAtt = "create";
        private const string OpenDrawerUpdateAtt = "update";
        private const string OpenDrawerBypassUserAtt = "bypassuser";
        private const string DrawerFieldMustMatchAtt = "mustmatch";
        private const string OpenDrawerCabinetNameTag = "cabinetname";
        private const string OpenDrawerApplyTemplateTag = "applytemplate";
        private const string ApplyTemplateTemplateNameTag = "templatename";
        private const string ApplyTemplatePathInDrawerTag = "pathindrawer";
        /// <summary>
        /// Matches the cabinet by name, ignoring case; returns an error only when no cabinet
        /// matches and creation was requested, otherwise leaves CUID unchanged and returns empty.
        /// </summary>
        public string LoadCabinets(List<AldenoCabinet> cabinets)
        {
            // List.Find returns the first match, so when two cabinets differ only by letter case
            // the earlier one in the list wins.
            AldenoCabinet targetCabinet = cabinets.Find(c => string.Compare(c.Name, this.CabinetName, true) == 0);
            if (targetCabinet != null)
            {
                this.CUID = targetCabinet.CabinetID;
            }
            else if (this.CreateIfNotExists)
            {
                return "Could not find specified cabinet.";
            }
            return string.Empty;
        }

        /// <summary>
        /// Drawer fields XML element tags paired up with their DrawerField equivalents
        /// </summary>
        private Dictionary<string, weldeRel.Data.DrawerField> DrawerFieldTags = new Dictionary<string, Data.DrawerField>
        {
            {"namelast", Data.DrawerField.NameLast},
            {"namefirst", Data.DrawerField.NameFirst},
            {"namemiddle", Data.DrawerField.NameMiddle},
            {"drawername", Data.DrawerField.DrawerName},
            {"address", Data.DrawerField.Address},
            {"city", Data.DrawerField.City},
            {"state", Data.DrawerField.State},
            {"zip", Data.DrawerField.Zip},
            {"phonehome", Data.DrawerField.PhoneHome},
            {"phonework", Data.DrawerField.PhoneWork},
            {"phonefax", Data.DrawerField.PhoneFax},
            {"phonecell", Data.DrawerField.PhoneCell},
            {"notes", Data.DrawerField.Notes},
            {"customerid", Data.DrawerField.CustomerID},
            {"federalid", Data.DrawerField.FederalID},
            {"email", Data.DrawerField.Email},
        };

        /// <summary>
        /// Defaults leave every flag false and the match list empty, so LoadXML only adds to the
        /// match list and the DrawerName default is applied after parsing.
        /// </summary>
        public OpenDrawerCommand()
        {
            this.Fields = new Data.DrawerInfo();
            this.FieldsToMatchAgainst = new List<Data.DrawerFieldInfo>();
            this.CabinetName = string.Empty;
            this.CreateIfNotExists = false;
            this.UpdateIfExists = false;
            this.BypassUserInteraction = false;
            this.TemplatesToApplyOnCreate = new List<Tuple<string, string>>();
        }

        /// <summary>
        /// Constructs a new <see cref="OpenDrawerCommand"/>
        /// </summary>
        /// <param name="xml">The XML element containing drawer action information</param>
        public OpenDrawerCommand(XElement xml)
            : this()
        {
            // The returned error string is discarded here, so a caller using this constructor
            // cannot tell whether parsing stopped early.
            this.LoadXML(xml);
        }

        /// <summary>
        /// Constructs a new <see cref="OpenDrawerCommand"/>
        /// </summary>
        /// <param name="xml">The XML string containing drawer action information</param>
    
        public OpenDrawerCommand(string xml) : this(XElement.Parse(XElementExt.LowerCaseTags(xml))) { }

        /// <summary>
        /// Loads information about a drawer action from an XML element
        /// </summary>
        /// <param name="xml">The XML element containing drawer action information</param>
        /// <returns>An error message, empty string if successful</returns>
        public string LoadXML(XElement xml)
        {
            /* Read XML attributes */
            foreach (System.Xml.Linq.XAttribute att in xml.Attributes())
            {
                // Attribute names are compared exactly, so the string constructor lowercases tags
                // first; an XElement passed in directly must already use lowercase names.
                switch (att.Name.LocalName)
                {
                    case OpenDrawerCreateAtt:
                        {
                            try
                            {
                                // Boolean.Parse accepts only "true" or "false" in any letter case,
                                // with surrounding whitespace allowed; "1" or "yes" throws and
                                // ends parsing with an error key.
                                this.CreateIfNotExists = Boolean.Parse(att.Value);
                                break;
                            }
                            catch (Exception ex)
                            {
                                DebugLogger.WriteExceptionWithComments(ex, "Attempting to parse OpenDrawer attribute values");
                                return string.Format("ClientAPIErrorOpenDrawerText", OpenDrawerCreateAtt);
                            }
                        }
                    case OpenDrawerUpdateAtt:
                        {
                            try
                            {
                                this.UpdateIfExists = Boolean.Parse(att.Value);
                                break;
                            }
                            catch (Exception ex)
                            {
                                DebugLogger.WriteExceptionWithComments(ex, "Attempting to parse OpenDrawer attribute values");
                                return string.Format("ClientAPIDrawerUpodateErrorText", OpenDrawerUpdateAtt);
                            }
                        }
                    case OpenDrawerBypassUserAtt:
                        {
                            try
                            {
                                this.BypassUserInteraction = Boolean.Parse(att.Value);
                                break;
                            }
                            catch (Exception ex)
                            {
                                DebugLogger.WriteExceptionWithComments(ex, "Attempting to parse OpenDrawer attribute values");
                                return string.Format("ClientAPIOpenDrawerBypassUserErrorText", OpenDrawerUpdateAtt);
                            }
                        }
                    // Unknown attributes are only logged, so extra attributes never fail the
                    // command.
                    default:
                        DebugLogger.WriteLine("Integration Error.\n\nClient API parse OpenDrawer element", string.Format("Warning: Unrecognized attribute '{0}'", att.Name.LocalName));
                        break;
                }
            }

            /* Read XML elements */
            bool cabinetFound = false;
            foreach (XElement element in xml.Elements())
            {
                // A field tag only contributes a match rule here; its value is read later by
                // DrawerInfo from the whole element.
                if (this.DrawerFieldTags.ContainsKey(element.Name.LocalName))
                {
                    Data.DrawerField field = this.DrawerFieldTags[element.Name.LocalName];
                    XAttribute mustMatchAtt = element.Attribute(DrawerFieldMustMatchAtt);
                    if (mustMatchAtt != null)
                    {
                        bool isMustMatch = false;
                        // A present but non-boolean mustmatch attribute stops parsing at once, so
                        // later elements and the drawer fields are left unread.
                        if (!bool.TryParse(mustMatchAtt.Value, out isMustMatch))
                        {
                            return string.Format("ClientAPIMustMatchErrorText", mustMatchAtt.Value);
                        }

                        if (isMustMatch)
                        {
                            this.FieldsToMatchAgainst.Add(new DrawerFieldInfo() { Field = field });
                        }
                    }
                }
                else if (element.Name.LocalName == OpenDrawerApplyTemplateTag)
                {
                    // ElementOrDummy is used so a missing templatename or pathindrawer child does
                    // not throw when its Value is read.
                    this.TemplatesToApplyOnCreate.Add(new Tuple<string, string>(element.ElementOrDummy(ApplyTemplateTemplateNameTag).Value, element.ElementOrDummy(ApplyTemplatePathInDrawerTag).Value));
                }
                else if (element.Name.LocalName == OpenDrawerCabinetNameTag)
                {
                    this.CabinetName = element.Value;
                    cabinetFound = true;
                }
                else if (element.Name.LocalName == "cuid" && !string.IsNullOrEmpty(element.Value))
                {
                    this.CUID = Int64.Parse(element.Value);
                }
            }

            /* Set the default fields to match (if none were specified) */
            if (this.FieldsToMatchAgainst.Count < 1)
            {
                this.FieldsToMatchAgainst.Add(new DrawerFieldInfo() { Field = DrawerField.DrawerName });
            }

            /* Check for the existence of a cabinet name */
            if (this.CreateIfNotExists && !cabinetFound)
            {
                return "ClientAPICreateTrueNoCabinetErrorText";
            }

            /* Get drawer information */
            try
            {
                // Drawer values are read last, so any earlier error return leaves Fields as the
                // empty DrawerInfo set by the default constructor.
                this.Fields = new Data.DrawerInfo(xml);
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Attempted to parse drawer fields for OpenDrawer command");
                return "ClientAPIErrorParseDrawerFieldsText";
            }

            return string.Empty;
        }

        /// <summary>
        /// Represents this command as an XElement
        /// </summary>
        /// <returns>An XElement representing this command (returned as an XElement so tags can be easily inserted where necessary)</returns>
        public override XElement ToXMLE()
        {
            // Create the XElement with proper tags
            XElement x =
                new XElement("OpenDrawer",
                    new XAttribute(OpenDrawerCreateAtt, CreateIfNotExists),
                    new XAttribute(OpenDrawerUpdateAtt, UpdateIfExists),
                    new XAttribute(OpenDrawerBypassUserAtt, BypassUserInteraction),
                    new XElement("CUID", this.CUID.ToString()),
                    new XElement(OpenDrawerCabinetNameTag, CabinetName)
            );

            this.TemplatesToApplyOnCreate.ForEach((System.Tuple<string, string> t) =>
            {
                x.Add(new XElement(OpenDrawerApplyTemplateTag,
                        new XElement(ApplyTemplateTemplateNameTag, t.Item1),
                        new XElement(ApplyTemplatePathInDrawerTag, t.Item2)
                    )
                );
            });

            // Add drawer fields
            XElement fields = Fields.ToXMLE();
            // Each match rule is written as mustmatch="true" on the matching field element,
            // mirroring how LoadXML reads it; ElementExt is called with true, as in the readers.
            foreach (var s in FieldsToMatchAgainst)
            {
                fields.ElementExt(s.Field.ToString(), true).Add(new XAttribute(DrawerFieldMustMatchAtt, "true"));
            }

            // This is a hack to place all the drawer info inside the OpenDrawer tag
            foreach (XElement f in fields.Elements())
            {
                x.Add(f);
            }

            // A cabinetname element was already added in the constructor above, so a non-empty
            // name appears twice; LoadXML keeps the last one it reads.
            if (!string.IsNullOrEmpty(this.CabinetName))
                x.Add(new XElement(OpenDrawerCabinetNameTag, this.CabinetName));

            return x;
        }

        /// <summary>
        /// Represents this command as an XML string
        /// </summary>
        /// <returns>An XML string representing this command</returns>
        public string ToXML()
        {
            // Return the string
            return this.ToXMLE().ToString();
        }
        
        [DataMember]
        public Data.DrawerInfo Fields { get; set; }

        [DataMember]
        public List<Data.DrawerFieldInfo> FieldsToMatchAgainst { get; set; }

        [DataMember]
        public bool CreateIfNotExists { get; set; }

        [DataMember]
        public bool UpdateIfExists { get; set; }

        [DataMember]
        public bool BypassUserInteraction { get; set; }

        [DataMember]
        public List<Tuple<string, string>> TemplatesToApplyOnCreate { get; set; }
    }

    /// <summary>
    /// Provides information about an open file action that should be performed.
    /// </summary>
    public class OpenFileCommand : DrawerActionBase
    {
        /// <summary>
        /// Unlike OpenDrawerCommand, an unknown cabinet name sets CUID to -1 and never returns an
        /// error.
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
                this.CUID = -1;
            }
            return string.Empty;
        }

        private const string FilePathInDrawerTag = "filepathindrawer";
        private const string DrawerNameTag = "drawername";
        private const string CabinetNameTag = "cabinetname";
        private const string FileActionAtt = "action";

        /// <summary>
        /// Maps action attribute text to FileCommand values; ToXMLE searches it in reverse, so a
        /// FileCommand absent from this list makes Find return null and ToXMLE throw.
        /// </summary>
        private System.Collections.Generic.List<System.Tuple<string, FileCommand>> actions = new System.Collections.Generic.List<System.Tuple<string, FileCommand>>()
        {
            new System.Tuple<string, FileCommand>("open", FileCommand.Open),
            new System.Tuple<string, FileCommand>("openskippreview", FileCommand.SkipPreview),
            new System.Tuple<string, FileCommand>("checkout", FileCommand.CheckOut)
        };
        
        public OpenFileCommand()
        {
            this.FilePathInDrawer = string.Empty;
        }
        
        /// <summary>
        /// Constructs a new <see cref="OpenFileCommand"/>
        /// </summary>
        /// <param name="xml">The XML element containing drawer action information</param>
        public OpenFileCommand(XElement xml)
            : this()
        {
            this.LoadXML(xml);
        }

        /// <summary>
        /// Constructs a new <see cref="OpenFileCommand"/>
        /// </summary>
        /// <param name="xml">The XML string containing drawer action information</param>
        public OpenFileCommand(string xml) : this(XElement.Parse(XElementExt.LowerCaseTags(xml))) { }

        /// <summary>
        /// Loads information about a drawer action from an XML element
        /// </summary>
        /// <param name="xml">The XML element containing drawer action information</param>
        /// <returns>An error message, empty string if successful</returns>
        public string LoadXML(XElement xml)
        {
            // All three elements are required, and they are checked in the order drawer, cabinet,
            // path; the first missing one decides the error key returned.
            XElement drawerNameElement = xml.ElementExt(DrawerNameTag, true);
            XElement cabinetNameElement = xml.ElementExt(CabinetNameTag, true);
            XElement filePathElement = xml.ElementExt(FilePathInDrawerTag, true);

            /* Read drawer name */
            if (drawerNameElement != null)
            {
                this.DrawerName = drawerNameElement.Value;
            }
            else
            {
                return "ClientAPIDrawerNameNotFoundText";
            }

            /* Read cabinet name */
            if (cabinetNameElement != null)
            {
                this.CabinetName = cabinetNameElement.Value;
            }
            else
            {
                return "ClientAPICabinetNameNotFoundText";
            }

            /* Read file path (in drawer) */
            if (filePathElement != null)
            {
                this.FilePathInDrawer = filePathElement.Value;
            }
            else
            {
                return "ClientAPIFilePathNotFoundText";
            }

            /* Read action attribute */
            if (xml.Attribute(FileActionAtt) != null)
            {
                string actionValue = xml.Attribute(FileActionAtt).Value;

                // Find action pair id associated with given file action
                Tuple<string, FileCommand> actionPair = actions.Find(a => string.Compare(a.Item1, actionValue, true) == 0);
                if (actionPair == null) return string.Format("ClientAPIActionPairErrorText", actionValue);
                else this.Action = actionPair.Item2;
            }
            else this.Action = FileCommand.Open; // Default the file action if no action specified

            return string.Empty;
        }

        /// <summary>
        /// Represents this command as an XElement
        /// </summary>
        /// <returns>An XElement representing this command (returned as an XElement so tags can be easily inserted where necessary)</returns>
        public override XElement ToXMLE()
        {
            // Get the action identifier for the action that this command is performing
            XElement x = new XElement("OpenFile", new XAttribute(FileActionAtt, actions.Find(a => a.Item2 == this.Action).Item1));
            x.Add(
                new XElement(FilePathInDrawerTag, this.FilePathInDrawer),
                new XElement(DrawerNameTag, this.DrawerName),
                new XElement(CabinetNameTag, this.CabinetName)
            );
            return x;
        }

        /// <summary>
        /// Represents this command as an XML string
        /// </summary>
        /// <returns>An XML string representing this command</returns>
        public string ToXML()
        {
            return ToXMLE().ToString();
        }
        
        public FileCommand Action { get; set; }
        public string FilePathInDrawer { get; set; }
    }
}
