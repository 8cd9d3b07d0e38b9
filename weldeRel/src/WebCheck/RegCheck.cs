/*
 * Client for a SOAP web service that checks registration keys, expiry, blacklisting and updates,
 * and receives a machine's details. Each public method wraps its arguments as elements in the
 * service namespace, sends them through MakeSoapCall, and reads the reply's elements by name.
 * Dates and booleans are parsed with DateTime.Parse and Boolean.Parse. Network, HTTP and parse
 * errors are not caught here and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Net;
using System.IO;
using System.Xml;
using weldeRel.Ext;

namespace weldeRel.WebCheck
{
    public class RegCheck
    {

        /// <summary>
        /// Serves as both the XML namespace of request elements and the prefix of the SOAPAction
        /// header, and unlike Url it can't be changed after construction.
        /// </summary>
        private string domain;
        private XNamespace domainNamespace;

        #region Constructors
        public RegCheck()
        {
            domain = "https://regcheck.example/";
            domainNamespace = XNamespace.Get(domain);
            Url = "https://regcheck.example/RegCheck.asmx";
        }
        #endregion

        public string Url { get; set; }

        #region Methods
        /// <summary>
        /// Returns the expiry date the service reports for a key, parsed with the current culture's
        /// rules; a reply that isn't a parseable date throws FormatException.
        /// </summary>
        public DateTime CheckAMPExpiration(string registrationKey)
        {
            var param = new XElement(domainNamespace + "registrationKey", registrationKey);

            var result = MakeSoapCall("CheckAMPExpiration", param);

            var resultString = result.GetElementValueByName("CheckAMPExpirationResult");

            return DateTime.Parse(resultString);
        }

        public UpdateProperties GetLatestVersionByKey(string registrationKey)
        {
            var param = new XElement(domainNamespace + "registrationKey", registrationKey);

            var result = MakeSoapCall("GetLatestVersionByKey", param);

            // The response element's first child is the result record; an empty response makes
            // First throw InvalidOperationException.
            var latestElement = result.Elements().First();

            var version = latestElement.GetElementValueByName("Version");
            var message = latestElement.GetElementValueByName("Message");
            var releaseDate = DateTime.Parse(latestElement.GetElementValueByName("ReleaseDate"));

            return new UpdateProperties()
            {
                Version = version,
                Message = message,
                ReleaseDate = releaseDate
            };
        }
        public ServerProperties[] GetServerProperties(string username, string password)
        {
            var uIdParam = new XElement(domainNamespace + "username", username);
            var pwParam = new XElement(domainNamespace + "password", password);
            var result = MakeSoapCall("GetServerProperties", uIdParam, pwParam);

            var sps = result.Elements().First().Elements();
            // Each child of the result element becomes one ServerProperties, with FeatureKeys
            // holding the text of every child of its FeatureKeys element. An empty result gives an
            // empty array, and because the query is lazy, parse failures surface from ToArray.
            var list = (from xe in sps
                        let regkey = xe.GetElementValueByName("RegistrationKey")
                        let sellDate = DateTime.Parse(xe.GetElementValueByName("SellDate"))
                        let customTag = xe.GetElementValueByName("CustomTag")
                        let usedBefore = Boolean.Parse(xe.GetElementValueByName("UsedBefore"))
                        let isValid = Boolean.Parse(xe.GetElementValueByName("IsValid"))
                        let featureKeys = new List<string>(from e in xe.GetElementByName("FeatureKeys").Elements() select e.Value)
                        select new ServerProperties()
                        {
                            RegistrationKey = regkey,
                            SellDate = sellDate,
                            CustomTag = customTag,
                            UsedBefore = usedBefore,
                            IsValid = isValid,
                            FeatureKeys = featureKeys
                        });

            return list.ToArray();
        }

        /// <summary>
        /// Each record's UpdateData is Base64 text decoded into bytes, so malformed text throws
        /// FormatException when ToArray runs the query.
        /// </summary>
        public UpdateReturnInfo[] GetUpdateFiles(string registrationKey, string serverVer)
        {
            var regKeyParam = new XElement(domainNamespace + "registrationKey", registrationKey);
            var verParam = new XElement(domainNamespace + "serverVer", serverVer);
            var result = MakeSoapCall("GetUpdateFiles", regKeyParam, verParam);
            var updateReturnInfoElements = result.Elements().First().Elements();
            var list = (from xe in updateReturnInfoElements
                        let updateInfoElement = xe.GetElementByName("UpdateInfo")
                        let version = updateInfoElement.GetElementValueByName("Version")
                        let message = updateInfoElement.GetElementValueByName("Message")
                        let rdString = updateInfoElement.GetElementValueByName("ReleaseDate")
                        let rd = DateTime.Parse(rdString)
                        let updateDataString = xe.GetElementValueByName("UpdateData")
                        let updateData = Convert.FromBase64String(updateDataString)
                        select new UpdateReturnInfo()
                        {
                            UpdateInfo = new UpdateProperties() { Version = version, Message = message, ReleaseDate = rd },
                            UpdateData = updateData
                        });

            return list.ToArray();
        }

        public bool IsRegKeyBlacklisted(string registrationKey)
        {
            // The body element is named key here, unlike the registrationKey element sent by the
            // other calls.
            var param = new XElement(domainNamespace + "key", registrationKey);
            var result = MakeSoapCall("IsRegKeyBlacklisted", param);
            var resultString = result.GetElementValueByName("IsRegKeyBlacklistedResult");
            return Boolean.Parse(resultString);
        }

        public PhoneHomeReturnInfo PhoneHome(string machineName, string computerID, string registrationKey, string serverVersion, string language)
        {
            int minVersion = 5;
            if (serverVersion.Contains(".8."))
                minVersion = 6;
            else if (serverVersion.Contains(".9."))
                minVersion = 7;

            var param = new XElement[] { new XElement(domainNamespace + "machineName", machineName),
                                         new XElement(domainNamespace + "computerID", computerID),
                                         new XElement(domainNamespace + "registrationKey", registrationKey),
                                         new XElement(domainNamespace + "serverVersion", serverVersion),
                                         new XElement(domainNamespace + "language", language),
                                         new XElement(domainNamespace + "mVersion", minVersion)
                                        };

            // The operation and its result element are both named PhoneHome3.
            var result = MakeSoapCall("PhoneHome3", param);
            var resultElement = result.GetElementByName("PhoneHome3Result");
            var isDisabled = Boolean.Parse(resultElement.GetElementValueByName("IsDisabled"));
            var extraMessageElements = resultElement.GetElementByName("ExtraMessages").Elements();
            var extraMessages = from e in extraMessageElements select e.Value;
            var mostRecentUpdateElement = resultElement.GetElementByName("MostRecentUpdate");

            var mostRecentUpdate = new UpdateProperties()
            {
                Version = mostRecentUpdateElement.GetElementValueByName("Version"),
                Message = mostRecentUpdateElement.GetElementValueByName("Message"),
                ReleaseDate = DateTime.Parse(mostRecentUpdateElement.GetElementValueByName("ReleaseDate"))
            };

            var returnObject = new PhoneHomeReturnInfo()
            {
                IsDisabled = isDisabled,
                ExtraMessages = new List<string>(extraMessages),
                MostRecentUpdate = mostRecentUpdate
            };

            return returnObject;
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Builds a SOAP 1.1 envelope whose Body holds one element named methodName in the service
        /// namespace, with the given children. It posts the envelope with the current Windows
        /// credentials and returns the first element inside the reply's Body, normally the method's
        /// response wrapper.
        /// </summary>
        private XElement MakeSoapCall(string methodName, params XElement[] soapBodyElements)
        {
            var soapEnvelope = XNamespace.Get("http://schemas.xmlsoap.org/soap/envelope/");
            var xmlns = XNamespace.Xmlns;
            var doc = new XDocument(
                      new XElement(soapEnvelope + "Envelope",
                        new XAttribute(xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                        new XAttribute(xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                        new XAttribute(xmlns + "soap", "http://schemas.xmlsoap.org/soap/envelope/"),
                        new XElement(soapEnvelope + "Body",
                          new XElement(domainNamespace + methodName, soapBodyElements)
                        )
                      )
            );

            doc.Declaration = new XDeclaration("1.0", "utf-8", "yes");

            // The request is serialized to memory first so its byte length is known for
            // ContentLength before the request stream is opened.
            var stm = new MemoryStream();
            var xtw = XmlWriter.Create(stm, new XmlWriterSettings() { Encoding = Encoding.UTF8, OmitXmlDeclaration = false });
            doc.WriteTo(xtw);
            xtw.Flush();

            var req = (HttpWebRequest)WebRequest.Create(Url);
            req.UseDefaultCredentials = true;
            req.Method = "POST";
            req.ContentType = "text/xml; charset=utf-8";
            req.ContentLength = stm.Length;
            req.UserAgent = "Mozilla/4.0";
            // Namespace URI and method name are joined with nothing between them, so the domain's
            // trailing slash is what separates them.
            req.Headers.Add("SOAPAction", domain + methodName);

            using (var requestStream = req.GetRequestStream())
            {
                // GetBuffer can return more bytes than were written, so only the first Length
                // bytes are sent.
                requestStream.Write(stm.GetBuffer(), 0, (int)stm.Length);
            }

            // An HTTP error status, which SOAP services use for faults, makes GetResponse throw
            // WebException, and it propagates to the caller.
            var resp = req.GetResponse();

            XDocument returnDoc;
            using (var responseStream = resp.GetResponseStream())
            using (var sr = new StreamReader(responseStream))
            {
                returnDoc = XDocument.Parse(sr.ReadToEnd());
            }
            // Matches Body in the envelope namespace at any depth; a Body with no child element
            // makes First throw InvalidOperationException.
            var responseElement = returnDoc.Descendants(soapEnvelope + "Body").Elements().First();

            return responseElement;
        }
        #endregion
    }
}
