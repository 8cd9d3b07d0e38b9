/*
 * Fails with the generic required message when the bound selection is null. Any non-null value of
 * any type passes, including an empty string.
 */
using System.Globalization;
using System.Windows.Controls;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    public class ComboboxSelectionRule : ValidationRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(false, Resources.ValidationIsRequiredMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
