using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace weldeRel.Util
{
    /// <summary>
	/// This class holds the result of converting an office document to xps.
	/// </summary>
    public class OfficeToXpsConversionResult
    {
        public ConversionResult Result { get; set; }
        public string ResultText { get; set; }
        public Exception ResultError { get; set; }

        public OfficeToXpsConversionResult()
        {
            this.Result = ConversionResult.UnexpectedError;
            this.ResultText = string.Empty;
        }

        public OfficeToXpsConversionResult(ConversionResult result) : this()
        {
            this.Result = result;
        }

        public OfficeToXpsConversionResult(ConversionResult result, string resultText) : this(result)
        {
            this.ResultText = resultText;
        }

        public OfficeToXpsConversionResult(ConversionResult result, string resultText, Exception exc) : this(result, resultText)
        {
            this.ResultError = exc;
        }
    }
    /// <summary>
    /// This class encapsulates the logic for installing certificates required for SSL server/client scenarios.
    /// </summary>
    public class AldenoCertInstaller
    {
        private const string _clientCertFileName = "AldenoServer.cer";
        private const string _serverCertFileName = "AldenoServer.pfx";
        private const string _serverCertPassword = "root,root";
        private const string _certName = "AldenoServer";

        /// <summary>
        /// Checks to see if a cert has already been added to the store.
        /// </summary>
        /// <param name="store">The cert store.</param>
        /// <param name="certName">Cert subject name.</param>
        /// <param name="mustHavePrivateKey">When true, the cert is not considered to be installed if it does not have a private key.</param>
        /// <returns>True when the cert is installed, false otherwise.</returns>
        private static bool IsCertInstalled(X509Store store, string certName, bool mustHavePrivateKey)
        {
            foreach (X509Certificate2 cert in store.Certificates.Find(X509FindType.FindBySubjectName, certName, false))
            {
                if (!mustHavePrivateKey)
                    return true;

                return cert.HasPrivateKey;
            }

            return false;
        }

        /// <summary>
        /// Checks to see if the client cert has been installed.
        /// </summary>
        /// <param name="store">The cert store.</param>
        /// <returns>True when installed, false otherwise.</returns>
        private static bool IsClientCertInstalled(X509Store store)
        {
            return IsCertInstalled(store, _certName, false); 
        }

        /// <summary>
        /// Checks to see if the server cert has been installed.
        /// </summary>
        /// <param name="store">The cert store.</param>
        /// <returns>True when installed, false otherwise.</returns>
        private static bool IsServerCertInstalled(X509Store store)
        {
            return IsCertInstalled(store, _certName, true);
        }

        /// <summary>
        /// Checks whether the client cert has been installed.
        /// </summary>
        /// <returns>True if cert is installed, false otherwise.</returns>
        public static bool IsClientCertInstalled()
        {
            X509Store certStore = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
            certStore.Open(OpenFlags.OpenExistingOnly);

            bool installed = IsClientCertInstalled(certStore);

            certStore.Close();

            return installed;
        }

        /// <summary>
        /// Checks whether the server cert has been installed.
        /// </summary>
        /// <returns>True if cert is installed, false otherwise.</returns>
        public static bool IsServerCertInstalled()
        {
            X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            certStore.Open(OpenFlags.OpenExistingOnly);

            bool installed = IsServerCertInstalled(certStore);

            certStore.Close();

            return installed;
        }

        /// <summary>
        /// Installs a cert file to a specified cert store.
        /// </summary>
        /// <param name="store">The cert store.</param>
        /// <param name="certFileName">The file containing the cert.</param>
        /// <param name="password">The password to unlock the cert file.</param>
        private static void InstallCert(X509Store store, string certFileName, string password)
        {
            if (!File.Exists(certFileName))
                throw new FileNotFoundException(String.Format(Ext.ResourceUtility.RetrieveResource("CouldNotFindCertificateFile"), certFileName));

            X509Certificate2 cert = (!String.IsNullOrEmpty(password)) ? new X509Certificate2(certFileName, password) : new X509Certificate2(certFileName);

            store.Add(cert);
        }

        /// <summary>
        /// This function will install the Aldeno client security certificate into the store.
        /// </summary>
        public static bool InstallClientCert()
        {
            try
            {
                X509Store certStore = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
                certStore.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

                if (!IsClientCertInstalled(certStore))
                    InstallCert(certStore, _clientCertFileName, string.Empty);

                certStore.Close();
            }
            catch (Exception exc)
            {
                DebugLogger.WriteExceptionWithComments(exc, "Failed to install client security certificate.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// This function will install the AldenoServer security certificate into the store.
        /// </summary>
        public static bool InstallServerCert()
        {
            try
            {
                X509Store certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                certStore.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

                if (!IsServerCertInstalled(certStore))
                    InstallCert(certStore, _serverCertFileName, _serverCertPassword);

                certStore.Close();

                SetPermissionsForServerPrivateKey();
            }
            catch (Exception exc)
            {
                DebugLogger.WriteExceptionWithComments(exc, "Failed to install server security certificate.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets permissions for private key.
        /// </summary>
        private static void SetPermissionsForServerPrivateKey()
        {
            string keyPath = GetPrivateKeyPath();

            if (! string.IsNullOrEmpty(keyPath))
                SetPermissionsForKeyPath(keyPath.Trim());
            else
                DebugLogger.WriteLine("AldenoCertInstaller", "Failed to find path for private key file.");

            SetPermissionsForPrivateKey("\"NETWORK SERVICE\"");
            SetPermissionsForPrivateKey("\"LOCAL SERVICE\"");
        }

        /// <summary>
        /// Finds the private key for the "AldenoServer" cert using the FindPrivateKey utility.
        /// </summary>
        /// <returns>The path to the private key, empty string if it was not found.</returns>
        private static string GetPrivateKeyPath()
        {
            try
            {
                Process findPrivateKeyProc = new Process();
                findPrivateKeyProc.StartInfo.FileName = "FindPrivateKey.exe";
                findPrivateKeyProc.StartInfo.Arguments = "My LocalMachine -n \"CN=AldenoServer\" -a";
                findPrivateKeyProc.StartInfo.RedirectStandardOutput = true;
                findPrivateKeyProc.StartInfo.UseShellExecute = false;

                if (findPrivateKeyProc.Start())
                {
                    int elapsedMs = 0;

                    while (!findPrivateKeyProc.HasExited)
                    {
                        Thread.Sleep(20);

                        elapsedMs += 20;
                        if (elapsedMs / 1000 >= 10)  // if it's been over 10 seconds
                            return String.Empty;
                    }

                    return findPrivateKeyProc.StandardOutput.ReadToEnd();
                }
            }
            catch (Exception exc)
            {
                DebugLogger.WriteExceptionWithComments(exc, "Error getting path for private key");
            }

            return String.Empty;
        }

        /// <summary>
        /// Grants permissions to a user for a specified private key file.
        /// </summary>
        /// <param name="keyPath">Path to the private key file.</param>
        private static void SetPermissionsForKeyPath(string keyPath)
        {
            try
            {
                Process cacls = new Process();

                cacls.StartInfo.FileName = "cacls.exe";
                cacls.StartInfo.Arguments = String.Format("\"{0}\" /E /G \"LOCAL SERVICE\":R \"NETWORK SERVICE\":R", keyPath);

                if (cacls.Start())
                {
                    int elapsedMs = 0;

                    while (!cacls.HasExited)
                    {
                        Thread.Sleep(20);

                        elapsedMs += 20;
                        if (elapsedMs / 1000 >= 10)  // if it's been over 10 seconds
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                DebugLogger.WriteExceptionWithComments(exc, "Error setting access permissions for private key file");
            }
        }

        /// <summary>
        /// Set permissions for private key
        /// </summary>
        /// <param name="userName">The user for which to grant permissions.</param>
        private static void SetPermissionsForPrivateKey(string userName)
        {
            try
            {
                Process winHttpCertCfg = new Process();
                winHttpCertCfg.StartInfo.FileName = "winhttpcertcfg.exe";
                winHttpCertCfg.StartInfo.Arguments = String.Format("-g -a {1} -c LOCAL_MACHINE\\My -s {0}", _certName, userName);

                if (winHttpCertCfg.Start())
                {
                    int elapsedMs = 0;

                    while (!winHttpCertCfg.HasExited)
                    {
                        Thread.Sleep(20);

                        elapsedMs += 20;
                        if (elapsedMs / 1000 >= 10)  // if it's been over 10 seconds
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                DebugLogger.WriteExceptionWithComments(exc, "Error setting access permissions for private key");
            }
        }
    }
}
