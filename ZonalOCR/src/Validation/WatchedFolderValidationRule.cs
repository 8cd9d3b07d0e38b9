/*
 * Validates a watched folder path in two steps. Null or empty text gets the required message; then
 * a path that Directory.Exists does not find gets the path-not-found message.
 */
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    internal class WatchedFolderValidationRule : ValidationRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty((string) value))
            {
                return new ValidationResult(false, Resources.ValidationIsRequiredMessage);
            }

            // Directory.Exists also returns false for a path to an existing file and for a path
            // the process cannot access.
            if (!Directory.Exists((string) value))
            {
                return new ValidationResult(false, Resources.ValidationPathNotFoundMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
