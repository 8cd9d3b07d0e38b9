/*
 * Checks a route's Name for Windows-safe naming through WindowsNameValidator; a null or empty
 * message means the name is accepted.
 */
using System.Globalization;
using System.Windows.Controls;
using ZonalOCR.Models;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    public class RouteNameRule : RoutingValidationRule
    {
        /// <inheritdoc />
        protected override ValidationResult Validate(RouteView sourceItem, string propertyName, object sourceValue, CultureInfo cultureInfo)
        {
            // Reads the route's Name, not the propertyName or sourceValue passed in, so every
            // binding that uses this rule reports on the name.
            var errorMessage = WindowsNameValidator.CheckWindowsPath(sourceItem.Name);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return new ValidationResult(false, errorMessage);
            }

            return ValidationResult.ValidResult;
        }
    }

    public static class WindowsNameValidator
    {
        public static string CheckWindowsPath(string path)
        {
            // Null or empty yields the route-name-required message. Otherwise the trimmed text
            // goes to IsWindowsSafeName, so leading and trailing spaces are ignored.
            return string.IsNullOrEmpty(path) ? Resources.ValidationRouteNameRequired : weldeRel.Ext.DirectoryExt.IsWindowsSafeName(path.Trim(), false);
        }
    }
}
