/*
 * Finds where a Windows Installer product was installed, starting from its upgrade code. Through
 * msi.dll, the upgrade code is first mapped to a related product code, and that product's
 * InstallLocation property is then read. A nonzero status from either native call gives null
 * rather than an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace selnoTo.Utils
{
    public class MSIDetailsUtility
    {
        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string product, string property, [Out] StringBuilder valueBuf, ref int len);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiEnumRelatedProducts(string upgradeCode, uint reserved, uint productIndex, StringBuilder buffer);
        
        /// <summary>
        /// Sets the starting capacity of the buffer that receives the install path.
        /// </summary>
        private static int MsiInstallLocationPropertyMaxLength => 255;

        /// <summary>
        /// A braced GUID product code has 38 characters, so 39 leaves room for the terminating
        /// null.
        /// </summary>
        private static int ProductCodeMaxLength => 39;

        private static string InstallLocationProperty => "InstallLocation"; 

        public static string GetInstallationDirectory(string upgradeCode)
        {
            var productCode = GetProductCodesFromUpgradeCode(upgradeCode);

            // A null here also covers a failed enumeration, because GetProductCodesFromUpgradeCode
            // returns null on any nonzero status.
            if (string.IsNullOrWhiteSpace(productCode))
            {
                return null;
            }

            // Passed by ref so that the native call can report the length back through it; the
            // buffer is sized from the same value.
            var installLocationLength = MsiInstallLocationPropertyMaxLength;
            var installLocation = new StringBuilder(installLocationLength);

            // Call the MSI function to get the property value
            int retVal = MsiGetProductInfo(productCode.ToUpper(), InstallLocationProperty, installLocation, ref installLocationLength);

            if (retVal != 0)
            {
                // Failed to retrieve property, return null 
                return null;
            }

            return installLocation.ToString();
        }

        private static string GetProductCodesFromUpgradeCode(string upgradeCode)
        {
            uint productIndex = 0;  // First product associated with the UpgradeCode
            StringBuilder productCode = new StringBuilder(ProductCodeMaxLength);

            // Only index 0 is queried, so when several products share the upgrade code, only the
            // first one enumerated is used.
            uint retVal = MsiEnumRelatedProducts(upgradeCode.ToUpper(), 0, productIndex, productCode);
            if (retVal != 0)
            {
                return null;
            }

            return productCode.ToString();
        }
    }
}
