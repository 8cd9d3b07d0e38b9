/*
 * Fails with the generic required message when the value is null or the empty string;
 * whitespace-only text passes. The value must be a string or null.
 */
using System.Globalization;
using System.Windows.Controls;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    public class RequiredValidationRule : ValidationRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty((string) value))
            {
                return new ValidationResult(false, Resources.ValidationIsRequiredMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
