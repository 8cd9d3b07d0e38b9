/*
 * Requires a template file name. Null or empty text fails with the template-file-name-required
 * message, while any other string, including whitespace, passes.
 */
using System.Globalization;
using System.Windows.Controls;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    public class TemplateFileName : ValidationRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty((string) value))
            {
                return new ValidationResult(false, Resources.ValidationTemplateFileNameIsRequiredMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
