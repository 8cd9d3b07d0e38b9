/*
 * Describes a request to store a local file at a path inside a named drawer and cabinet, and
 * converts it to and from XML. LoadXML fills the properties from an element and returns an empty
 * string on success or an error identifier string at the first problem. LoadCabinets turns the
 * cabinet name into a CUID, and ToXMLE writes every property back under the tags that LoadXML
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data.SQLite;
using weldeRel.Data;
using weldeRel.Ext;

namespace e4Classes
{
    public class StoreFileCommand : DrawerActionBase
    {
        private const string FilePathInDrawerTag = "filepathindrawer";
        private const string DrawerNameTag = "drawername";
        private const string CabinetNameTag = "cabinetname";
        private const string LocalFilePathTag = "localfilepath";
        private const string ActionIfExistsTag = "actionifexists";
        private const string actionIfExistsOverwrite = "overwrite";
        private const string actionIfExistsSkip = "skip";
        private const string actionIfExistsAskUser = "askuser";
        private const string DeleteOnStoreAtt = "deleteonstore";

        /// <summary>
        /// Matching is case-insensitive and takes the first cabinet found; it overwrites any CUID
        /// read from XML, setting -1 when no name matches, and it always returns an empty string.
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

        /// <summary>
        /// -1 is the same CUID that LoadCabinets sets when no cabinet matches; AskUser stays in
        /// force unless an actionifexists element picks another value.
        /// </summary>
        public StoreFileCommand()
        {
            this.CUID = -1;
            this.DUID = -1;
            this.FilePathInDrawer = string.Empty;
            this.LocalFilePath = string.Empty;
            this.ActionIfExists = FileStoreActionIfExists.AskUser;
            this.DoesFileExist = false;
            this.DeleteTempFile = false;
        }

        /// <summary>
        /// Constructs a new <see cref="StoreFileCommand"/>
        /// </summary>
        /// <param name="xml">The XML element containing drawer action information</param>
        public StoreFileCommand(XElement xml)
            : this()
        {
            // The result of LoadXML is ignored here, so a missing required element just leaves the
            // defaults above.
            this.LoadXML(xml);
        }

        /// <summary>
        /// Constructs a new <see cref="StoreFileCommand"/>.
        /// </summary>
        /// <param name="xml">An XML string containing drawer action information.</param>
        public StoreFileCommand(string xml) : this(XElement.Parse(XElementExt.LowerCaseTags(xml))) { }

        /// <summary>
        /// Loads information about a drawer action from an XML element.
        /// </summary>
        /// <param name="xml">The XML element containing drawer action information</param>
        /// <returns>An error message, empty string if successful</returns>
        public string LoadXML(XElement xml)
        {
            // All lookups run up front, and the checks below treat a null result as a missing
            // element.
            XElement drawerNameElement = xml.ElementExt(DrawerNameTag, true);
            XElement cabinetNameElement = xml.ElementExt(CabinetNameTag, true);
            XElement filePathElement = xml.ElementExt(FilePathInDrawerTag, true);
            XElement localFilePathElement = xml.ElementExt(LocalFilePathTag, true);
            XElement actionIfExistsElement = xml.ElementExt(ActionIfExistsTag, true);
            XElement CUIDElement = xml.ElementExt("CUID", true);
            XElement DUIDElement = xml.ElementExt("DUID", true);
            XElement FileExistElement = xml.ElementExt("FileExist", true);
            /* Read drawer name */
            if (drawerNameElement != null)
            {
                this.DrawerName = drawerNameElement.Value;
            }
            else
            {
                // The four required elements are checked in order, and parsing stops at the first
                // missing one, so the fields after it keep their defaults.
                return "ClientAPIStoreFileDrawerNameText";
            }

            /* Read cabinet name */
            if (cabinetNameElement != null)
            {
                this.CabinetName = cabinetNameElement.Value;
            }
            else
            {
                return "ClientAPIStorsybeLixNameErrorText";
            }

            /* Read file path (in drawer) */
            if (filePathElement != null)
            {
                this.FilePathInDrawer = filePathElement.Value;
                // Makes the drawer path rooted: "docs\a.pdf" becomes "\docs\a.pdf", while
                // "\docs\a.pdf" is left as it is.
                if (!this.FilePathInDrawer.StartsWith(@"\"))
                {
                    this.FilePathInDrawer = @"\" + this.FilePathInDrawer;
                }
            }
            else
            {
                return "ClientAPIStoreFileFilePathInDrawerErrorText";
            }

            /* Read local file path */
            if (localFilePathElement != null)
            {
                this.LocalFilePath = localFilePathElement.Value;
            }
            else
            {
                return "ClientAPILocalFilePathErrorText";
            }

            /* Read behavior if file exists */
            if (actionIfExistsElement != null)
            {
                // An element that is present but empty is an error; a value is lower-cased before
                // the switch, so "Overwrite" matches.
                if (string.IsNullOrEmpty(actionIfExistsElement.Value))
                {
                    return "ClientAPIActionIfExistsErrorText";
                }
                // A non-empty value that matches no case, such as "replace", gives no error and
                // leaves ActionIfExists unchanged.
                switch (actionIfExistsElement.Value.ToLower())
                {
                    case actionIfExistsAskUser:
                        ActionIfExists = FileStoreActionIfExists.AskUser;
                        break;

                    case actionIfExistsOverwrite:
                        ActionIfExists = FileStoreActionIfExists.Overwrite;
                        break;

                    case actionIfExistsSkip:
                        ActionIfExists = FileStoreActionIfExists.Skip;
                        break;
                }
            }

            /* Check if temp local file should be deleted */
            if (xml.Attribute(DeleteOnStoreAtt) != null)
            {
                // TryParse accepts "true" or "false" in any letter case; any other value returns
                // the error before CUID, DUID and FileExist are read.
                string deleteAttValue = xml.Attribute(DeleteOnStoreAtt).Value;
                bool deleteAttBool = false;

                // Check whether the attribute value is a valid boolean value
                if (!bool.TryParse(deleteAttValue, out deleteAttBool)) return "ClientAPIDeleteOnStoreErrorText";

                this.DeleteTempFile = deleteAttBool;
            }

            /* get CUID value */
            if (CUIDElement != null)
            {
                // Int64.Parse throws on a non-numeric value, and nothing here catches it.
                CUID = Int64.Parse(CUIDElement.Value);
            }
            /* get DUID value */
            if (DUIDElement != null)
            {
                DUID = Int64.Parse(DUIDElement.Value);
            }
            if (FileExistElement != null)
            {
                // Boolean.Parse throws on a value other than true or false, unlike the TryParse
                // used for deleteonstore.
                DoesFileExist = Boolean.Parse(FileExistElement.Value);
            }
            return string.Empty;
        }

        /// <summary>
        /// Represents this command as an XElement.
        /// </summary>
        /// <returns>An XElement representing this command (returned as an XElement so tags can be easily inserted where necessary).</returns>
        public override XElement ToXMLE()
        {
            // bool.ToString gives "True" or "False", which the parsers in LoadXML accept, so the
            // output can be read back by LoadXML.
            XElement x = new XElement("StoreFile",
                new XElement("CUID", CUID.ToString()),
                new XElement("DUID", DUID.ToString()),
                new XElement("FileExist", DoesFileExist.ToString()),
                new XElement(DrawerNameTag, DrawerName),
                new XElement(CabinetNameTag, CabinetName),
                new XElement(FilePathInDrawerTag, FilePathInDrawer),
                new XElement(LocalFilePathTag, LocalFilePath),
                new XAttribute(DeleteOnStoreAtt, DeleteTempFile.ToString()));
            // The element is added after the rest; an enum value outside these three cases writes
            // none, and reading that back gives AskUser.
            switch (ActionIfExists)
            {
                case FileStoreActionIfExists.AskUser:
                    x.Add(new XElement(ActionIfExistsTag, actionIfExistsAskUser));
                    break;

                case FileStoreActionIfExists.Skip:
                    x.Add(new XElement(ActionIfExistsTag, actionIfExistsSkip));
                    break;

                case FileStoreActionIfExists.Overwrite:
                    x.Add(new XElement(ActionIfExistsTag, actionIfExistsOverwrite));
                    break;
            }

            return x;
        }

        /// <summary>
        /// Represents this command as an XML string.
        /// </summary>
        /// <returns>Returns a valid XML string representation of the <see cref="StoreFileCommand"/>.</returns>
        public string ToXML()
        {
            return ToXMLE().ToString();
        }


        /// <summary>
        /// After LoadXML reads it, this path always starts with a backslash.
        /// </summary>
        public string FilePathInDrawer { get; set; }
        
        public string LocalFilePath { get; set; }

        /// <summary>
        /// Only read from XML and written back here; no logic in this class uses it.
        /// </summary>
        public bool DoesFileExist { get; set; }

        public bool DeleteTempFile { get; set; }

        public FileStoreActionIfExists ActionIfExists { get; set; }

        
    }

}
