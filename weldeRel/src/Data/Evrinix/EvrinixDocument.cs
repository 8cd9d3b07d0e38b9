using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Xml.Linq;
using weldeRel.Util;

namespace weldeRel.Data.Evrinix
{
    /// <summary>
    /// One document of an e-recording package: the stored file it comes from (AldenoDocID), its
    /// id at Evrinix (DocID, -1 until the package holds it) and its recording status.
    /// </summary>
    [DataContract]
    public class EvrinixDocument
    {
        public EvrinixDocument(int instancePort)
        {
            InstancePort = instancePort;
            DocID = -1;
            AldenoDocID = -1;
            PackageID = -1;
            Status = EvrinixStatus.New;
        }

        public EvrinixDocument(int instancePort, AldenoFile file)
            : this(instancePort)
        {
            AldenoDocID = file.DocID;
            Name = file.DisplayName;
        }

        /// <summary>
        /// Reads a document written by ToXml.
        /// </summary>
        public EvrinixDocument(XElement xdoc)
            : this(int.Parse(xdoc.Element("InstancePort").Value))
        {
            DocID = long.Parse(xdoc.Element("DocID").Value);
            AldenoDocID = long.Parse(xdoc.Element("AldenoDocID").Value);
            PackageID = long.Parse(xdoc.Element("PackageID").Value);
            Name = xdoc.Element("Name").Value;
            FilePath = xdoc.Element("FilePath").Value;
            Status = (EvrinixStatus)Enum.Parse(typeof(EvrinixStatus), xdoc.Element("Status").Value, true);
            UserName = xdoc.Element("UserName").Value;
            Password = xdoc.Element("Password").Value;
            ErrorMessage = xdoc.Element("ErrorMessage").Value;
        }

        [DataMember]
        public int InstancePort { get; set; }

        /// <summary>
        /// The document's id at Evrinix.
        /// </summary>
        [DataMember]
        public long DocID { get; set; }

        /// <summary>
        /// The DocID of the stored file the document is made from.
        /// </summary>
        [DataMember]
        public long AldenoDocID { get; set; }

        [DataMember]
        public long PackageID { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The local file: the contents to send, and where the recorded image is saved.
        /// </summary>
        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public EvrinixStatus Status { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        public XElement ToXml()
        {
            return new XElement("EvrinixDocument",
                new XElement("InstancePort", InstancePort),
                new XElement("DocID", DocID),
                new XElement("AldenoDocID", AldenoDocID),
                new XElement("PackageID", PackageID),
                new XElement("Name", Name ?? string.Empty),
                new XElement("FilePath", FilePath ?? string.Empty),
                new XElement("Status", Status.ToString()),
                new XElement("UserName", UserName ?? string.Empty),
                new XElement("Password", Password ?? string.Empty),
                new XElement("ErrorMessage", ErrorMessage ?? string.Empty));
        }

        /// <summary>
        /// The document element of a package request: its name, its id here and the file
        /// contents (base64) when the file is on this machine.
        /// </summary>
        public XElement BuildDocumentXml()
        {
            XElement doc = new XElement("document",
                new XElement("external_document_id", AldenoDocID),
                new XElement("name", Name ?? string.Empty));
            if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
            {
                doc.Add(new XElement("file", Convert.ToBase64String(File.ReadAllBytes(FilePath))));
            }
            return doc;
        }

        /// <summary>
        /// The request that adds this document to a package already at Evrinix.
        /// </summary>
        public XDocument BuildDocumentXmlForPackageAddition()
        {
            return new XDocument(
                new XElement("xml",
                    new XElement("object",
                        new XElement("data", BuildDocumentXml()))));
        }

        /// <summary>
        /// Asks Evrinix for the document's status. An error keeps the message and sets Error.
        /// </summary>
        public bool GetDocumentStatus()
        {
            string url = string.Format("https://{0}/api/documents/{1}{2}",
                EvrinixWebRequest.GetWebHost(), DocID, EvrinixWebRequest.getUrlPramsString(urlMethod.GET, true, UserName, Password));
            string response;
            try
            {
                HttpWebRequest request = EvrinixWebRequest.BuildWebRequestObject(url, urlMethod.GET, null);
                using (Stream webStream = request.GetResponse().GetResponseStream())
                using (StreamReader responseReader = new StreamReader(webStream))
                {
                    response = responseReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                DebugLogger.WriteException(ex);
                Status = EvrinixStatus.Error;
                return false;
            }

            if (string.IsNullOrEmpty(response))
                return false;

            XElement xDoc = XElement.Parse(response);
            if (xDoc.Descendants("error").Count() > 0)
            {
                ErrorMessage = xDoc.Descendants("message").First().Value;
                Status = EvrinixStatus.Error;
                return false;
            }

            XElement status = xDoc.Descendants("status").FirstOrDefault();
            if (status != null)
            {
                Status = (EvrinixStatus)Enum.Parse(typeof(EvrinixStatus), status.Value, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the recorded image of a recorded document to FilePath and marks it Retrieved.
        /// </summary>
        public void DownloadRecordedDocument()
        {
            if (Status != EvrinixStatus.Recorded)
                return;

            string url = string.Format("https://{0}/api/documents/{1}/image{2}",
                EvrinixWebRequest.GetWebHost(), DocID, EvrinixWebRequest.getUrlPramsString(urlMethod.GET, false, UserName, Password));
            try
            {
                HttpWebRequest request = EvrinixWebRequest.BuildWebRequestObject(url, urlMethod.GET, null);
                request.Accept = "image/tiff";
                using (Stream webStream = request.GetResponse().GetResponseStream())
                using (FileStream output = File.Create(FilePath))
                {
                    EvrinixWebRequest.CopyStream(webStream, output);
                }
                Status = EvrinixStatus.Retrieved;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                DebugLogger.WriteException(ex);
            }
        }
    }
}
