/*
 * Looks up localized UI strings and picks the culture once, from app settings, when the class is
 * first used. RetrieveResource tries the GetStringFromResource extension first and falls back to
 * the assembly's weldeRel.Resources ResourceManager. Every static property below fetches the key
 * that has its own name. An exception during lookup returns the key text instead of propagating.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Configuration;
using System.Threading;


namespace weldeRel.Ext
{
    public static class ResourceUtility
    {
        /// <summary>
        /// It is assigned in the static constructor outside the try block, so it is set even when
        /// culture setup fails.
        /// </summary>
        private static ResourceManager ResGlobal;
        /// <summary>
        /// Stays null when the culture settings fail to parse, and GetString then uses the current
        /// UI culture.
        /// </summary>
        private static readonly CultureInfo cultureInfo;

        static ResourceUtility()
        {
            try
            {
                // Retrieve culture from configuration. if disabled or doesn't exist or invalid, use current
                if (bool.Parse(ConfigurationManager.AppSettings["useculture"]))
                {
                    cultureInfo = new CultureInfo(ConfigurationManager.AppSettings["culture"]);
                    // Only the thread that first touches this class runs the static constructor,
                    // so only that thread gets its UI culture changed.
                    Thread.CurrentThread.CurrentUICulture = cultureInfo;
                }
                else
                    cultureInfo = Thread.CurrentThread.CurrentUICulture;
            }
            catch { }
            ResGlobal = new ResourceManager("weldeRel.Resources", Assembly.GetExecutingAssembly());
        }

        public static string RetrieveResource(this string key)
        {
            try
            {
                string resource = key.GetStringFromResource();

                // When GetStringFromResource returns the key unchanged, that counts as a miss and
                // the ResourceManager is tried. If the name is absent there as well, GetString
                // returns null, not the key.
                return resource != key ? resource : ResGlobal.GetString(key, cultureInfo);
            }
            catch (Exception)
            {
                // Reached if either lookup throws, for example when no resources exist for the
                // base name, so callers see the raw key.
                return key;
            }
        }
        #region PdfStamping

        /// <summary>
        /// Each property below passes a key spelled exactly like the property name. Renaming a
        /// property without renaming its resource entry changes what it finds.
        /// </summary>
        public static string PasswordColon
        {
            get { return RetrieveResource("PasswordColon"); }
        }

        public static string PdfFileName
        {
            get { return RetrieveResource("PdfFileName"); }
        }

        public static string ApplyToRemainingSelectedPdfs
        {
            get { return RetrieveResource("ApplyToRemainingSelectedPdfs"); }
        }

        public static string OK
        {
            get { return RetrieveResource("OK"); }
        }

        public static string Cancel
        {
            get { return RetrieveResource("Cancel"); }
        }

        public static string Encrypt
        {
            get { return RetrieveResource("Encrypt"); }
        }

        public static string CannotBeBlank
        {
            get { return RetrieveResource("CannotBeBlank"); }
        }

        public static string ConfirmPasswordColon
        {
            get { return RetrieveResource("ConfirmPasswordColon"); }
        }

        public static string PasswordsMustMatch
        {
            get { return RetrieveResource("PasswordsMustMatch"); }
        }

        public static string Disallow
        {
            get { return RetrieveResource("Disallow"); }
        }

        public static string Printing
        {
            get { return RetrieveResource("Printing"); }
        }

        public static string Editing
        {
            get { return RetrieveResource("Editing"); }
        }

        public static string CopyingOfText
        {
            get { return RetrieveResource("CopyingOfText"); }
        }

        public static string EnteringCommentsOrAnnotation
        {
            get { return RetrieveResource("EnteringCommentsOrAnnotation"); }
        }

        public static string All
        {
            get { return RetrieveResource("All"); }
        }

        public static string UnderscoreClose
        {
            get { return RetrieveResource("UnderscoreClose"); }
        }

        public static string UnderscoreApply
        {
            get { return RetrieveResource("UnderscoreApply"); }
        }

        #endregion

        #region AdditionalFeaturesDialog

        public static string AdditionalFeaturesAndPrograms
        {
            get { return RetrieveResource("AdditionalFeaturesAndPrograms"); }
        }

        public static string Installed
        {
            get { return RetrieveResource("Installed"); }
        }

        #endregion AdditionalFeaturesDialog

        /// <summary>
        /// These keys sit outside any region but follow the same rule: the key equals the property
        /// name.
        /// </summary>
        public static string SybeLixPrinter
        {
            get { return RetrieveResource("SybeLixPrinter"); }
        }

        public static string SybeLixScanner
        {
            get { return RetrieveResource("SybeLixScanner"); }
        }

        public static string SybeLixOfficeAddIn
        {
            get { return RetrieveResource("SybeLixOfficeAddIn"); }
        }

        public static string SendToSybeLix
        {
            get { return RetrieveResource("SendToSybeLix"); }
        }

        public static string FoxitPdfReader
        {
            get { return RetrieveResource("FoxitPdfReader"); }
        }

        public static string QuickBooksIntegration
        {
            get { return RetrieveResource("QuickBooksIntegration"); }
        }

        public static string SybeLix5Exception
        {
            get { return RetrieveResource("SybeLix5Exception"); }
        }

        public static string Close
        {
            get { return RetrieveResource("Close"); }
        }

        public static string CopyToClipboard
        {
            get { return RetrieveResource("CopyToClipboard"); }
        }

        public static string CapitalNone
        {
            get { return RetrieveResource("CapitalNone"); }
        }
    }
}
