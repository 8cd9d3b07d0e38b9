using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using e4Classes;
using weldeRel.Ext;
using weldeRel.Util;

namespace selnoTo
{
    /// <summary>
    /// The client API: a request handed to the client on its command line, either as an .efm file
    /// or as the XML itself (a &lt;sybelixaction&gt; element). The request holds one open drawer,
    /// open file or search drawer command (e4Classes) and may name a path to export the cabinets'
    /// fields to. The request stays pending until the main window has handled it.
    /// </summary>
    public class ClientAPI
    {
        private const string ActionTag = "sybelixaction";
        private const string OpenDrawerTag = "opendrawer";
        private const string OpenFileTag = "openfile";
        private const string SearchDrawerTag = "searchdrawer";
        private const string ExportCabinetsFieldsPathTag = "exportcabinetsfieldspath";

        private static ClientAPI _instance;
        private string _errorKey;

        public static ClientAPI Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClientAPI();
                }
                return _instance;
            }
        }

        public bool RequestPending { get; private set; }

        public bool ErrorWithApiRequest { get; private set; }

        /// <summary>
        /// The error of the last request, read from the branded strings.
        /// </summary>
        public string ErrorMessage
        {
            get { return string.IsNullOrEmpty(_errorKey) ? string.Empty : _errorKey.GetStringFromResource(); }
        }

        public OpenDrawerCommand OpenDrawer { get; private set; }

        public OpenFileCommand OpenFile { get; private set; }

        public SearchDrawerCommand SearchDrawer { get; private set; }

        public string ExportCabinetsFieldsPath { get; private set; }

        /// <summary>
        /// Reads an .efm file, which holds the XML of one request.
        /// </summary>
        public void ConsumeApiFile(string path)
        {
            string xml;
            try
            {
                xml = File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Reading client API file " + path);
                SetError("ClientAPIFileReadErrorText");
                return;
            }
            ConsumeApiXml(xml);
        }

        /// <summary>
        /// Reads the XML of one request into its command.
        /// </summary>
        public void ConsumeApiXml(string xml)
        {
            RequestHandled();
            RequestPending = true;

            XElement root;
            try
            {
                // Tags are read in lower case, as the e4Classes commands expect them.
                root = XElement.Parse(XElementExt.LowerCaseTags(xml));
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Parsing client API request");
                SetError("ClientAPIInvalidXmlErrorText");
                return;
            }

            XElement action = root.Name.LocalName == ActionTag ? root : root.DescendantsAndSelf(ActionTag).FirstOrDefault();
            if (action == null)
            {
                SetError("ClientAPIInvalidXmlErrorText");
                return;
            }

            XElement exportPath = action.Element(ExportCabinetsFieldsPathTag);
            if (exportPath != null)
            {
                ExportCabinetsFieldsPath = exportPath.Value;
            }

            string error = string.Empty;
            XElement command;
            if ((command = action.Element(OpenDrawerTag)) != null)
            {
                var openDrawer = new OpenDrawerCommand();
                error = openDrawer.LoadXML(command);
                OpenDrawer = openDrawer;
            }
            else if ((command = action.Element(OpenFileTag)) != null)
            {
                var openFile = new OpenFileCommand();
                error = openFile.LoadXML(command);
                OpenFile = openFile;
            }
            else if ((command = action.Element(SearchDrawerTag)) != null)
            {
                var searchDrawer = new SearchDrawerCommand();
                try
                {
                    error = searchDrawer.LoadXML(command);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteExceptionWithComments(ex, "Parsing client API search drawer");
                    error = "ClientAPISearchDrawerErrorText";
                }
                SearchDrawer = searchDrawer;
            }
            else if (exportPath == null)
            {
                error = "ClientAPIInvalidXmlErrorText";
            }

            if (!string.IsNullOrEmpty(error))
            {
                SetError(error);
            }
        }

        /// <summary>
        /// Clears the request once the main window has handled it.
        /// </summary>
        public void RequestHandled()
        {
            RequestPending = false;
            ErrorWithApiRequest = false;
            _errorKey = string.Empty;
            OpenDrawer = null;
            OpenFile = null;
            SearchDrawer = null;
            ExportCabinetsFieldsPath = string.Empty;
        }

        private void SetError(string errorKey)
        {
            RequestPending = true;
            ErrorWithApiRequest = true;
            _errorKey = errorKey;
            OpenDrawer = null;
            OpenFile = null;
            SearchDrawer = null;
        }
    }
}
