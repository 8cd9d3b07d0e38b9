/*
 * Removes an older add-in's integration with Windows and QuickBooks. Unregister first uninstalls
 * the add-in's DLL from its COM+ application. Then, for qbXML versions 9.0 and 10.0 in turn, it
 * opens a QuickBooks connection and deletes two subscriptions: the data-event subscription, whose
 * request XML is built by hand, and then the UI-extension subscription, whose request is built
 * through the QBFC session manager. Each step logs its own failure and returns false instead of
 * throwing, so later steps still run. The settings registry keys are deleted at the end in every
 * case.
 */
using Microsoft.Win32;
using QBFC10Lib;
using QBXMLRP2Lib;
using System;
using System.EnterpriseServices;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using weldeRel.Classes.Util;
using weldeRel.Ext;
using weldeRel.Install;
using weldeRel.Util;

namespace brisaRex
{
    public class LegacyAddinUninstaller
    {
        public const string appName = "sybeLix";
        /// <summary>
        /// Subscriber ID written into both delete requests for both qbXML versions.
        /// </summary>
        public const string subscriberId = "{BDE9BAB6-B70D-4F6A-9DCB-29AA71ECB13D}";
        /// <summary>
        /// CLSID whose LocalServer32 key IsRegistered probes.
        /// </summary>
        public const string clsId = "{633890A5-B0EC-45C3-AA4A-9E1B786FF428}";
        /// <summary>
        /// The COM+ application name and the DLL file name handed to
        /// RegistrationHelper.UninstallAssembly; the DLL is resolved under the client install
        /// directory.
        /// </summary>
        public const string appId = "torviLia";
        public const string legacyDLLName = "torviLia.dll";

        /// <summary>
        /// Each version string goes verbatim into the qbxml processing instruction and is also
        /// parsed to a short for QBFC, e.g. "10.0" becomes 10.
        /// </summary>
        public const string QUICKBOOKS_XML_VERSION_STRING_9 = "9.0";
        public const string QUICKBOOKS_XML_VERSION_STRING_10 = "10.0";

        /// <summary>
        /// Returns true only when HKCR\CLSID\{clsId}\LocalServer32 opens. A missing key gives null
        /// and therefore false, and any exception, such as a registry access error, is swallowed
        /// and also reported as false.
        /// </summary>
        public static bool IsRegistered()
        {
            try
            {
                using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsId + @"\LocalServer32"))
                {
                    // If it is not null, the add-in is registered
                    if (key != null)
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception, whether from install detection, a missing DLL or the COM+ uninstall, is
        /// logged and turned into false.
        /// </summary>
        private static bool UnregisterComDll()
        {
            var success = false;

            try
            {
                AldenoInstalls.Instance.Client.DetectInstall();

                // InstallDir is read after DetectInstall has run, and the DLL path is built from
                // that directory.
                var installDir = AldenoInstalls.Instance.Client.InstallDir;
                var comDllPath = Path.Combine(installDir, legacyDLLName);

                var registrationHelper = new RegistrationHelper();
                registrationHelper.UninstallAssembly(comDllPath, appId);

                success = true;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Unregister error QuickBooks COM Dll");
            }

            return success;
        }

        /// <summary>
        /// Every step runs even after an earlier one fails. The result is false if the COM+
        /// uninstall failed or if both qbXML versions failed, so one working version is enough.
        /// Example: COM+ succeeds, 9.0 throws and 10.0 succeeds, giving true; if COM+ fails, the
        /// result is false whatever the versions return.
        /// </summary>
        public static bool Unregister()
        {
            bool success = true;

            if (UnregisterComDll() == false) success = false;
            bool version9Success = QuickBooksUnregister(QUICKBOOKS_XML_VERSION_STRING_9);
            bool version10Success = QuickBooksUnregister(QUICKBOOKS_XML_VERSION_STRING_10);
            
            // If neither of the XML versions are registered, consider it a failure
            if (version9Success == false && version10Success == false) success = false;

            // Runs last and regardless of the results above, so settings keys are removed even
            // when unregistering fails.
            QuickBooksSettings.DeleteRegistryKeys();

            return success;
        }

        /// <summary>
        /// Deletes the data subscription first and the UI-extension subscription second; if the
        /// first delete throws, the second is not attempted for that version and false is returned.
        /// The finally block closes the connection on both paths unless creating the processor
        /// itself failed.
        /// </summary>
        private static bool QuickBooksUnregister(string quickBooksXMLVersion)
        {
            RequestProcessor2 requestProcessor = null;

            try
            {
                var clsIdType = Type.GetTypeFromCLSID(new Guid("45F5708E-3B43-4FA8-BE7E-A5F1849214CB"));
                requestProcessor = (RequestProcessor2)Activator.CreateInstance(clsIdType);

                requestProcessor.OpenConnection("", appName);

                UnsubscribeForEvents(requestProcessor, quickBooksXMLVersion);
                // InvariantCulture makes "9.0" parse the same regardless of the machine's decimal
                // separator, and the cast truncates 9.0 to the short 9.
                RemoveMenuItems(requestProcessor, (short) Double.Parse(quickBooksXMLVersion, System.Globalization.CultureInfo.InvariantCulture));

                return true;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "QuickBooks Unregister error");
                return false;
            }
            finally
            {
                if (requestProcessor != null)
                    requestProcessor.CloseConnection();
            }
        }

        /// <summary>
        /// Checks the first SubscriptionDelRs element in the response: any statusCode other than
        /// "0" throws with the code and message. If the element is absent, Item(0) is null and the
        /// attribute access throws instead; either exception reaches QuickBooksUnregister.
        /// </summary>
        private static void UnsubscribeForEvents(RequestProcessor2 requestProcessor, string quickBooksXMLVersion)
        {
            var unsubscribeXmlBuilder = new StringBuilder(GetSubscriptionDeleteXML(quickBooksXMLVersion));
            string responseXML = requestProcessor.ProcessSubscription(unsubscribeXmlBuilder.ToString());

            var responseXmlDocument = new XmlDocument();
            responseXmlDocument.LoadXml(responseXML);
            XmlAttributeCollection attributes = responseXmlDocument.GetElementsByTagName("SubscriptionDelRs").Item(0).Attributes;
            string statusCode = attributes.GetNamedItem("statusCode").Value;
            string statusMessage = attributes.GetNamedItem("statusMessage").Value;
            if (statusCode != "0")
            {
                throw new Exception(String.Format("UnsubscribeForEvents error. Code: {0} Message: {1}", statusCode, statusMessage));
            }
        }

        /// <summary>
        /// With version "9.0" this yields an XML declaration, &lt;?qbxml version="9.0"?&gt;, then
        /// QBXML/QBXMLSubscriptionMsgsRq/SubscriptionDelRq holding SubscriberID and
        /// SubscriptionType "Data". AppendChild returns the new child, so InnerText fills that
        /// child.
        /// </summary>
        private static String GetSubscriptionDeleteXML(string quickBooksXMLVersion)
        {
            // Build the request XML
            XmlDocument requestXmlDocument = new XmlDocument();

            requestXmlDocument.AppendChild(requestXmlDocument.CreateXmlDeclaration("1.0", null, null));
            requestXmlDocument.AppendChild(requestXmlDocument.CreateProcessingInstruction("qbxml", "version=\"" + quickBooksXMLVersion + "\""));

            XmlElement qbXML = requestXmlDocument.CreateElement("QBXML");
            requestXmlDocument.AppendChild(qbXML);
            XmlElement qbXMLMsgsRq = requestXmlDocument.CreateElement("QBXMLSubscriptionMsgsRq");
            qbXML.AppendChild(qbXMLMsgsRq);

            XmlElement subscriptionDeleteXML = requestXmlDocument.CreateElement("SubscriptionDelRq");
            qbXMLMsgsRq.AppendChild(subscriptionDeleteXML);
            subscriptionDeleteXML.AppendChild(requestXmlDocument.CreateElement("SubscriberID")).InnerText = subscriberId;
            subscriptionDeleteXML.AppendChild(requestXmlDocument.CreateElement("SubscriptionType")).InnerText = "Data";

            return requestXmlDocument.OuterXml;
        }

        /// <summary>
        /// A QBSessionManager created from its CLSID builds a subscription message set for the
        /// given version and 0. One stUIExtension SubscriptionDelRq is appended to it, and the
        /// set's XML is sent through the already-open processor. The response is checked the same
        /// way as in UnsubscribeForEvents.
        /// </summary>
        private static void RemoveMenuItems(RequestProcessor2 requestProcessor, short quickBooksXMLVersion)
        {
            var appType = Type.GetTypeFromCLSID(new Guid("6C9E80E3-B780-4361-A693-5E5C6BDC83A9"));
            var sessionManager = (QBSessionManager)Activator.CreateInstance(appType);
            ISubscriptionMsgSetRequest requestMsgSet = sessionManager.CreateSubscriptionMsgSetRequest(quickBooksXMLVersion, (short)0);

            // Append SubscriptionDelRq
            ISubscriptionDel subscriptionDel = requestMsgSet.AppendSubscriptionDelRq();
            subscriptionDel.SubscriberID.SetValue(subscriberId);
            subscriptionDel.SubscriptionType.SetValue(ENSubscriptionType.stUIExtension);

            // Process request
            string responseXML = requestProcessor.ProcessSubscription(requestMsgSet.ToXMLString());

            // Parse response
            var responseXmlDocument = new XmlDocument();
            responseXmlDocument.LoadXml(responseXML);
            XmlAttributeCollection attributes = responseXmlDocument.GetElementsByTagName("SubscriptionDelRs").Item(0).Attributes;
            string statusCode = attributes.GetNamedItem("statusCode").Value;
            string statusSeverity = attributes.GetNamedItem("statusSeverity").Value;
            string statusMessage = attributes.GetNamedItem("statusMessage").Value;
            if (statusCode != "0")
            {
                throw new Exception(String.Format("RemoveMenuItems error. Code: {0} Message: {1}", statusCode, statusMessage));
            }
        }
    }
}
