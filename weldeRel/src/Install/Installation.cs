using System;

namespace weldeRel.Install
{
    /// <summary>
    /// One installable product or feature: how to detect it, install it and remove it. Detection
    /// results are kept in the properties until DetectInstall runs again.
    /// </summary>
    public abstract class Installation
    {
        /// <summary>
        /// True when the product is installed (or ManualInstallDir names where it is).
        /// </summary>
        public bool Installed { get; protected set; }

        /// <summary>
        /// True when the product's data file or folder exists.
        /// </summary>
        public bool DataInstalled { get; protected set; }

        /// <summary>
        /// Where the product is installed; null when it is not.
        /// </summary>
        public string InstallDir { get; protected set; }

        /// <summary>
        /// Set by the user when detection cannot find the product; it then overrides detection.
        /// </summary>
        public string ManualInstallDir { get; set; }

        /// <summary>
        /// The Windows Installer product code, when known.
        /// </summary>
        public Guid? InstallGuid { get; protected set; }

        public Version InstallVersion { get; protected set; }

        public abstract bool Install();

        public abstract bool Uninstall();

        public abstract void DetectInstall();
    }
}
