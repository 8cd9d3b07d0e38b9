using System.Collections.Generic;

namespace weldeRel.Classes.Util.Install
{
    /// <summary>
    /// File names kept on uninstall.
    /// </summary>
    public static class InstallerUtil
    {
        #region GET/SET
        /// <summary>
        /// These files will not get removed during the uninstall process
        /// </summary>
        public static List<string> FilesToPreserve { get; } = new List<string> { "FoxitReader_AX_4.OCX", "AxInterop.FoxitPDFSDKProLib.dll", "Interop.FoxitPDFSDKProLib.dll" };
        #endregion
    }
}
