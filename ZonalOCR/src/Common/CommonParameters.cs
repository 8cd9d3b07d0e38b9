using Drarivan.Forms;
using RegistryAndPathUtils;
using System;
using System.IO;

namespace ZonalOCR.Common
{
    public sealed class CommonParameters
    {
        #region Private Members
        /// <summary>
        /// Lazy gives one thread-safe instance, built on first access to Instance.
        /// </summary>
        private static readonly Lazy<CommonParameters> instance = new Lazy<CommonParameters>(() => new CommonParameters());
        /// <summary>
        /// The license is fetched only once, on first read of License, and then cached for the life
        /// of the process.
        /// </summary>
        private static readonly Lazy<LicenseKeychain> license = new Lazy<LicenseKeychain>(() => LicenseKeychain.GetLicense());
        #endregion

        #region Ctor.

        private CommonParameters()
        {
        }

        #endregion

        #region Public Properties

        public static CommonParameters Instance
        {
            get
            {
                return instance.Value;
            }
        }

        /// <summary>
        /// Gets license info
        /// </summary>
        public LicenseKeychain License
        {
            get
            {
                return license.Value;
            }
        }

        /// <summary>
        /// Gets or sets the state of the user check into web portal
        /// </summary>
        public bool IsLogged { get; set; }

        /// <summary>
        /// Gets or sets the state of any background portal operation
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// Temp files folder
        /// </summary>
        public string TempFilesFolder
        {
            // Each folder property is re-read on every access and never cached, so a changed
            // location takes effect at once.
            get
            {
                return ZonalOcrPath.GetTempFolder();
            }
        }

        /// <summary>
        /// Printer files folder
        /// </summary>
        public string PrinterFilesFolder
        {
            get
            {
                return PrinterPath.GetWorkingPrinterLocation();
            }
        }

        /// <summary>
        /// Scanner files folder
        /// </summary>
        public string ScannerFilesFolder
        {
            get
            {
                // Scanner files go to the current user's system temp folder, not to the app's own
                // temp folder.
                return Path.GetTempPath();
            }
        }
        #endregion
    }
}
