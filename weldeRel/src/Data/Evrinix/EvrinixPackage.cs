/*
 * Holds one filing package and its documents, sends them to the remote filing API over HTTPS as
 * XML, and keeps Status, ErrorMessage and PostResults in step with each reply. Documents are added
 * in two ways. AddDocument builds a new package, which CreatePackage sends in one request.
 * AddADocumentToExsistingPackage queues documents for a package already on the server, and
 * AddDocumentToPackageOnServer sends that queue one document at a time, moving each accepted one
 * into the main list. The UserName, Password and PackageID setters copy their value onto documents
 * already in the main list, so documents added later get these values from the AddDocument methods
 * instead. ToXml and the XElement constructor save and restore the package, queue included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.IO;
using weldeRel.Util;

namespace weldeRel.Data.Evrinix
{
    [DataContract]
    public class EvrinixPackage
    {
        [DataMember]
        public int InstancePort{ get; set; }
        /// <summary>
        /// Documents waiting to be sent to a package that already exists remotely;
        /// AddDocumentToPackageOnServer moves them into _documents one by one as each is accepted.
        /// </summary>
        private List<EvrinixDocument> _docsToBeAdded = new List<EvrinixDocument>();
        private List<EvrinixDocument> _documents = new List<EvrinixDocument>();
        /// <summary>
        /// -1 means no ID yet; CreatePackage and AddDocumentToPackageOnServer reject only 0, so -1
        /// passes their check.
        /// </summary>
        private long _PackageID = -1;
        private string _UserName = string.Empty;
        private string _Password = string.Empty;

        public EvrinixPackage()
        {
        }

        public EvrinixPackage(int instancePort)
        {
            InstancePort=instancePort;
            Documents.ForEach(c => { c.UserName = UserName; c.Password = Password; });
        }

        /// <summary>
        /// Restores a package from the layout ToXml writes. InstancePort, EvriNixID, PackageName,
        /// SubmitterID, Status, TownshipID, RecipientID, UserName, Password, ErrorMessage and
        /// DocsToBeAdded must be present or a NullReferenceException is thrown; PackageID falls
        /// back to -1 and UID stays 0 when missing.
        /// </summary>
        public EvrinixPackage(XElement xdoc)
        {
            InstancePort = int.Parse(xdoc.Element("InstancePort").Value);
            // Scalar properties are set before any document is loaded, so the PackageID, UserName
            // and Password setters touch no documents here and each document keeps the values from
            // its own XML.
            PackageID = (xdoc.Element("PackageID") == null ? -1 : long.Parse(xdoc.Element("PackageID").Value));
            EvriNixID = xdoc.Element("EvriNixID").Value;
            PackageName = xdoc.Element("PackageName").Value;
            SubmitterID = xdoc.Element("SubmitterID").Value;
            // Case-insensitive parse, so "draft" and "Draft" give the same member; a name the enum
            // doesn't have throws.
            Status = (EvrinixStatus)Enum.Parse(typeof(EvrinixStatus), xdoc.Element("Status").Value, true);
            TownshipID = xdoc.Element("TownshipID").Value;
            RecipientID = xdoc.Element("RecipientID").Value;
            UserName = xdoc.Element("UserName").Value;
            Password = xdoc.Element("Password").Value;
            ErrorMessage = xdoc.Element("ErrorMessage").Value;
            var uid = xdoc.Element("UID");
            if (uid != null)
                UID = long.Parse(uid.Value);
            // Only direct EvrinixDocument children go to the main list; queued ones sit one level
            // down inside DocsToBeAdded, so the two loops never read the same element.
            foreach (var sDoc in xdoc.Elements("EvrinixDocument"))
                _documents.Add(new EvrinixDocument(sDoc));
            foreach (var sDoc in xdoc.Element("DocsToBeAdded").Elements("EvrinixDocument"))
                _docsToBeAdded.Add(new EvrinixDocument(sDoc));
        }

        /// <summary>
        /// Writes the package fields, then one element per document, then the queue wrapped in
        /// DocsToBeAdded. PostResults is written here but the XElement constructor doesn't read it
        /// back.
        /// </summary>
        public XElement ToXml()
        {
            XElement xOut = new XElement("SimpileFilePackage", new XElement("PackageID", PackageID),
                                                     new XElement("EvriNixID", EvriNixID),
                                                     new XElement("PackageName",PackageName),
                                                     new XElement("SubmitterID",SubmitterID),
                                                     new XElement("TownshipID",TownshipID),
                                                     new XElement("RecipientID",RecipientID),
                                                     new XElement("ErrorMessage",ErrorMessage),
                                                     new XElement("Status", Status.ToString()),
                                                     new XElement("PostResults", PostResults),
                                                     new XElement("UserName", UserName),
                                                     new XElement("Password", Password),
                                                     new XElement("UID",UID),
                                                     new XElement("InstancePort", InstancePort));
            _documents.ForEach(d => xOut.Add(d.ToXml()));
            XElement dToAdd = new XElement("DocsToBeAdded");
            _docsToBeAdded.ForEach(d => dToAdd.Add(d.ToXml()));
            xOut.Add(dToAdd);
            return xOut;
        }

        /// <summary>
        /// Same XML as ToXml, returned as an indented string.
        /// </summary>
        public string ToXml2()
        {
            return ToXml().ToString();
        }

        /// <summary>
        /// The new document gets the package's current credentials and PackageID here because the
        /// property setters only reach documents already in _documents.
        /// </summary>
        public void AddDocument(AldenoFile eFile)
        {
            EvrinixDocument sfdoc = new EvrinixDocument(InstancePort,eFile);
            sfdoc.UserName = UserName;
            sfdoc.Password = Password;
            sfdoc.PackageID = this.PackageID;
            _documents.Add(sfdoc);
        }

        /// <summary>
        /// Builds a document from a file path alone, recording docID as its AldenoDocID; otherwise
        /// the same as the AldenoFile overload.
        /// </summary>
        public void AddDocument(string fPath, int docID)
        {
            EvrinixDocument sfdoc = new EvrinixDocument(InstancePort);
            sfdoc.FilePath = fPath;
            sfdoc.AldenoDocID = docID;
            sfdoc.UserName = UserName;
            sfdoc.Password = Password;
            sfdoc.PackageID = PackageID;
            _documents.Add(sfdoc);
        }

        /// <summary>
        /// DocID is reset to -1 and AldenoDocID copied from the file; nothing is sent until
        /// AddDocumentToPackageOnServer runs. Queued documents don't receive later UserName,
        /// Password or PackageID changes, since those setters walk only _documents.
        /// </summary>
        public void AddADocumentToExsistingPackage(AldenoFile documentsE4File)
        {
            EvrinixDocument sfdoc = new EvrinixDocument(InstancePort, documentsE4File);
            sfdoc.UserName = UserName;
            sfdoc.Password = Password;
            sfdoc.PackageID = PackageID;
            sfdoc.DocID = -1;
            sfdoc.AldenoDocID = documentsE4File.DocID;
            _docsToBeAdded.Add(sfdoc);
        }

        /// <summary>
        /// Validates, then PUTs a new package holding every document to
        /// /api/organizations/{SubmitterID}/packages. Missing required fields throw. A transport
        /// failure or an error in the reply returns false with Status Error and ErrorMessage set;
        /// otherwise it returns true with Status Draft.
        /// </summary>
        public bool CreatePackage()
        {
            if (_documents.Count < 1)
                throw new ApplicationException("No documents in package");

            if (PackageID == 0)
                throw new ApplicationException("PackageID is needed.");

            if (string.IsNullOrEmpty(RecipientID))
                throw new ApplicationException("Recipientid is needed.");

            // An empty TownshipID is allowed and sent as an empty element; null is normalised to
            // an empty string.
            if (string.IsNullOrEmpty(TownshipID))
                TownshipID = string.Empty;

            if (string.IsNullOrEmpty(SubmitterID))
                throw new ApplicationException("Needs the submitter id");

            if (string.IsNullOrEmpty(UserName))
                throw new ApplicationException("I don't have a user please give me a user");

            if (string.IsNullOrEmpty(Password))
                throw new ApplicationException("No password makes me un happy.");

            string response = string.Empty;

            // Body shape is xml/object/data with the package fields; each document's own element
            // is appended under data just below.
            XDocument xdoc = new XDocument(
                new XElement("xml",
                    new XElement("object",
                        new XElement("data",
                            new XElement("external_package_id", EvriNixID),
                            new XElement("recipient_id", RecipientID),
                            new XElement("township_id", TownshipID),
                            new XElement("package_name", PackageName)))));
            var dataLevel = xdoc.Element("xml").Element("object").Element("data");
            _documents.ForEach(d => dataLevel.Add(d.BuildDocumentXml()));

            // Key, credentials and action=PUT travel in the query string built by
            // getUrlPramsString.
            string url = string.Format("https://{0}/api/organizations/{1}/packages{2}",
                EvrinixWebRequest.GetWebHost(), SubmitterID, EvrinixWebRequest.getUrlPramsString(urlMethod.PUT, true, UserName, Password));

            XElement xOut;
            try
            {
                // BuildWebRequestObject sets ContentLength from the same unformatted string
                // written below, so both must use SaveOptions.DisableFormatting; if the bytes
                // written differ from that length the request fails.
                HttpWebRequest request = EvrinixWebRequest.BuildWebRequestObject(url, urlMethod.PUT, xdoc);
                using (Stream outputStream = request.GetRequestStream())
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(xdoc.ToString(SaveOptions.DisableFormatting));
                    outputStream.Write(byteArray, 0, byteArray.Length);
                }

                using (Stream webStream = request.GetResponse().GetResponseStream())
                {
                    using (StreamReader responseReader = new StreamReader(webStream))
                        response = responseReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Any exception from sending or reading becomes a false result; the message is
                // kept for pMessage and also logged.
                ErrorMessage = ex.Message;
                DebugLogger.WriteException(ex);
                Status = EvrinixStatus.Error;
                return false;
            }
            // PostResults keeps the raw reply. Parsing happens outside the try, so a reply that
            // isn't well-formed XML throws to the caller.
            PostResults = response;
            xOut = XElement.Parse(response);

            // Any error element anywhere in the reply counts as failure; the first message element
            // becomes ErrorMessage, and First throws if there is none.
            if (xOut.Descendants("error").Count() > 0)
            {
                ErrorMessage = xOut.Descendants("message").First().Value;
                Status = EvrinixStatus.Error;
                return false;
            }
            else
            {
                Status = EvrinixStatus.Draft;
                return true;
            }
        }

        /// <summary>
        /// Sends each queued document with its own PUT to /api/packages/{EvriNixID}/documents. The
        /// first failure returns false and leaves that document and all after it queued, while
        /// earlier ones have already moved to _documents. An empty queue sends nothing, sets Status
        /// to Draft and returns true.
        /// </summary>
        public bool AddDocumentToPackageOnServer()
        {
            if (PackageID == 0)
                throw new ApplicationException("PackageID is needed.");

            if (string.IsNullOrEmpty(RecipientID))
                throw new ApplicationException("Recipientid is needed.");

            if (string.IsNullOrEmpty(TownshipID))
                TownshipID = string.Empty;

            if (string.IsNullOrEmpty(SubmitterID))
                throw new ApplicationException("Needs the SubmitterId");

            if (string.IsNullOrEmpty(UserName))
                throw new ApplicationException("Invalid Username");

            if (string.IsNullOrEmpty(Password))
                throw new ApplicationException("Invalid Password");

            string response = string.Empty;
            // Iterates over a copy because the loop removes items from _docsToBeAdded; enumerating
            // the list itself would throw InvalidOperationException on the first removal.
            foreach (var sDoc in _docsToBeAdded.ToList())
            {
                string url = string.Format("https://{0}/api/packages/{1}/documents{2}",
                    EvrinixWebRequest.GetWebHost(), EvriNixID, EvrinixWebRequest.getUrlPramsString(urlMethod.PUT, true, UserName, Password));

                XElement xOut;
                try
                {
                    XDocument xdoc = sDoc.BuildDocumentXmlForPackageAddition();
                    
                    HttpWebRequest request = EvrinixWebRequest.BuildWebRequestObject(url, urlMethod.PUT, xdoc);
                    using (Stream outputStream = request.GetRequestStream())
                    {
                        byte[] byteArray = Encoding.UTF8.GetBytes(xdoc.ToString(SaveOptions.DisableFormatting));
                        outputStream.Write(byteArray, 0, byteArray.Length);
                    }

                    using (Stream webStream = request.GetResponse().GetResponseStream())
                    {
                        using (StreamReader responseReader = new StreamReader(webStream))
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
                PostResults = response;
                xOut = XElement.Parse(response);

                if (xOut.Descendants("error").Count() > 0)
                {
                    ErrorMessage = xOut.Descendants("message").First().Value;
                    Status = EvrinixStatus.Error;
                    return false;
                }
                else
                {
                    // Clears a message left by an earlier failed attempt once a document goes
                    // through.
                    ErrorMessage = string.Empty;
                    _documents.Add(sDoc);
                    _docsToBeAdded.Remove(sDoc);
                }
            }
            Status = EvrinixStatus.Draft;
            return true;
        }

        /// <summary>
        /// GETs /api/packages/{EvriNixID} and copies the remote status into Status. Returns true
        /// only when object/status is found and parsed; an empty reply or one without that element
        /// returns false and leaves Status unchanged. A transport failure sets Status to Error but,
        /// unlike the PUT methods, isn't logged.
        /// </summary>
        public bool GetPackageStatus()
        {
            string url = string.Format("https://{0}/api/packages/{1}{2}",
                    EvrinixWebRequest.GetWebHost(), EvriNixID, EvrinixWebRequest.getUrlPramsString(urlMethod.GET, true, UserName, Password));
            urlMethod method = urlMethod.GET;

            // Built outside the try, so errors from creating the request reach the caller.
            HttpWebRequest request = EvrinixWebRequest.BuildWebRequestObject(url, method, null);
            string response = string.Empty;
            try
            {
                using (Stream webStream = request.GetResponse().GetResponseStream())
                {
                    using (StreamReader responseReader = new StreamReader(webStream))
                        response = responseReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                Status = EvrinixStatus.Error;
                return false;
            }

            if (!string.IsNullOrEmpty(response))
            {
                XElement xDoc = XElement.Parse(response);
                if (xDoc.Descendants("error").Count() > 0)
                {
                    ErrorMessage = xDoc.Descendants("message").First().Value;
                    Status = EvrinixStatus.Error;
                    return false;
                }

                XElement status = xDoc.Element("object").Element("status");
                if (status != null)
                {
                    // Case-insensitive match against EvrinixStatus member names; a status the enum
                    // doesn't know throws ArgumentException.
                    Status = (EvrinixStatus)Enum.Parse(typeof(EvrinixStatus), status.Value, true);
                    if (Status == EvrinixStatus.Rejected)
                    {
                        // For a rejection the package-level reason is kept, then every document
                        // re-fetches its own status through GetDocumentsStatus.
                        ErrorMessage = xDoc.Element("object").Element("documents").Element("rejection_reasons").Value;
                        GetDocumentsStatus();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Downloads every document, then marks the package Retrieved only if each document reports
        /// Retrieved. With no documents the Any check is false, so the package is marked Retrieved
        /// anyway.
        /// </summary>
        public void GetDocumentImages()
        {
            _documents.ForEach(d => d.DownloadRecordedDocument());
            if (!_documents.Any(c => c.Status != EvrinixStatus.Retrieved))
                Status = EvrinixStatus.Retrieved;
        }

        public void GetDocumentsStatus()
        {
            _documents.ForEach(d => d.GetDocumentStatus());
        }

        /// <summary>
        /// Re-applies the package credentials to the documents, for instance after Documents was
        /// replaced through its setter, which copies nothing onto the new list.
        /// </summary>
        public void UpdateDocsUsernameAndPassword()
        {
            _documents.ForEach(d => { d.UserName = UserName; d.Password = Password; });
        }

        /// <summary>
        /// The setter replaces the list reference; documents in the new list keep whatever
        /// credentials and PackageID they already had.
        /// </summary>
        [DataMember]
        public List<EvrinixDocument> DocsToBeAdded
        {
            get
            {
                return _docsToBeAdded;
            }
            set
            {
                _docsToBeAdded = value;
            }
        }
        [DataMember]
        public List<EvrinixDocument> Documents
        {
            get
            {
                return _documents;
            }
            set
            {
                _documents = value;
            }
        }

        [DataMember]
        public EvrinixStatus Status { get; set; }

        [DataMember]
        public string PostResults { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string pStatus
        {
            get 
            {
                return Status.ToString();
            }
        }
        /// <summary>
        /// Display text. A non-blank ErrorMessage wins, with any message containing "Bad package ID
        /// format:" replaced by a fixed failure text; otherwise document names are listed. Example:
        /// documents A and B give "Documents in Package: A,B", the Trim dropping the trailing
        /// comma; with none it is "Documents in Package: ".
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)]
        public string pMessage
        {
            get 
            {
                if (!string.IsNullOrEmpty(ErrorMessage) && !string.IsNullOrEmpty(ErrorMessage.Trim()))
                {
                    if (ErrorMessage.Contains("Bad package ID format:"))
                        return "Failed to send file(s) to Evrinix.";
                    else
                        return ErrorMessage;
                }
                string outString = "Documents in Package: ";
                _documents.ForEach(d => outString += d.Name + ",");
                return outString.Trim(',');
            }
        }

        [DataMember]
        public string EvriNixID { get; set; }
        
        [System.Reflection.Obfuscation(Exclude=true)]
        public string PackageName { get; set; }
        /// <summary>
        /// Setting PackageID also stamps it on every document in _documents, but not on the queued
        /// ones.
        /// </summary>
        [DataMember]
        public long PackageID
        {
            get
            {
                return _PackageID;
            }
            set
            {
                _documents.ForEach(d => d.PackageID = value);
                _PackageID = value;
            }
        }
        [DataMember]
        public string SubmitterID { get; set; }
        [DataMember]
        public string TownshipID { get; set; }
        [DataMember]
        public string RecipientID { get; set; }
        [DataMember]
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Same propagation as PackageID: the new value goes to every document in _documents before
        /// it is stored.
        /// </summary>
        [DataMember]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _documents.ForEach(d => d.UserName = value);
                _UserName = value;
            }
        }
        [DataMember]
        public string Password 
        {
            get
            {
                return _Password;
            }

            set
            {
                _documents.ForEach(d => d.Password = value);
                _Password = value;
            }
        }
        [DataMember]
        public long UID { get; set; }
    }
}
