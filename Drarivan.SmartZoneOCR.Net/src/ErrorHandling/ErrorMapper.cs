/*
 * Turns a numeric error code into a thrown exception. HandleError switches on the code, picks an
 * SDK or a standard .NET exception type, and fills it with a message looked up from
 * ResourceStrings by a fixed id. Every path ends in a throw, including codes with no case, so the
 * method never returns normally.
 */
namespace ErrorHandling
{
    using Drarivan.SmartZoneOCRSdk;
    using System.Globalization;

    internal class ErrorMapper
    {
        /// <summary>
        /// The private constructor blocks instances, so the class is used only through its static
        /// method.
        /// </summary>
        private ErrorMapper()
        {
        }

        public static void HandleError(int errorNumber)
        {
            // SDK exception types receive errorNumber, so handlers can still read the code. The
            // System exceptions chosen for some codes carry only the resource text.
            switch (errorNumber)
            {
                case 0x1f40:
                    throw new Drarivan.SmartZoneOCRSdk.OutOfMemoryException(errorNumber, ResourceStrings.GetString(0xbb4));

                case 0x1f41:
                    // string.Empty is passed as the parameter name, so no argument name is
                    // reported, and the message goes in the second argument.
                    throw new System.ArgumentNullException(string.Empty, ResourceStrings.GetString(0xbcf));

                case 0x1f42:
                    throw new System.ArgumentOutOfRangeException(string.Empty, ResourceStrings.GetString(0xbf2));

                case 0x1f43:
                    throw new Drarivan.SmartZoneOCRSdk.BitDepthException(errorNumber, ResourceStrings.GetString(0xc1f));

                case 0x1f44:
                    throw new System.FormatException(ResourceStrings.GetString(0xc84));

                case 0x1f46:
                    throw new System.ArgumentOutOfRangeException(ResourceStrings.GetString(0xcb1));

                case 0x1f47:
                    throw new Drarivan.SmartZoneOCRSdk.InvalidStateException(errorNumber, ResourceStrings.GetString(0xd69));

                case 0x1f48:
                    throw new Drarivan.SmartZoneOCRSdk.InvalidFieldTypeException(errorNumber, ResourceStrings.GetString(0xda2));

                case 0x1f49:
                    throw new Drarivan.SmartZoneOCRSdk.InvalidRegularExpressionException(errorNumber, ResourceStrings.GetString(0xe40));

                case 0x1f4a:
                    throw new Drarivan.SmartZoneOCRSdk.EmptyDataValidationListException(errorNumber, ResourceStrings.GetString(0xed0));

                case 0x1f4b:
                    throw new Drarivan.SmartZoneOCRSdk.InvalidLicenseException(errorNumber, ResourceStrings.GetString(0xf25));

                case 0x1f4c:
                    throw new Drarivan.SmartZoneOCRSdk.TimeoutErrorException(errorNumber, ResourceStrings.GetString(0xf44));

                case 0x1f4d:
                    throw new Drarivan.SmartZoneOCRSdk.ImageNotAvailableException(errorNumber, ResourceStrings.GetString(0xf5f));

                case 0x1f4e:
                    throw new Drarivan.SmartZoneOCRSdk.InternalException(errorNumber, ResourceStrings.GetString(0xf86));

                case 0x1f4f:
                    throw new Drarivan.SmartZoneOCRSdk.InvalidAreaException(errorNumber, ResourceStrings.GetString(0xfa3));

                case 0x1f50:
                    throw new System.FormatException(ResourceStrings.GetString(0xfe0));

                case 0x1f73:
                    throw new Drarivan.SmartZoneOCRSdk.UnsupportedClassifierException(errorNumber, ResourceStrings.GetString(0x10c2));
            }
            // Any code without a case reaches this point, for example 0x1f45 (8005). The empty
            // culture name gives the invariant culture, so the decimal text is the same on every
            // machine and the message ends in "8005".
            CultureInfo provider = new CultureInfo("");
            string str = errorNumber.ToString(provider);
            throw new Drarivan.SmartZoneOCRSdk.InternalException(errorNumber, ResourceStrings.GetString(0x111b) + str);
        }
    }
}
