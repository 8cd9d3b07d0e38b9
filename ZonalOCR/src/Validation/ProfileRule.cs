/*
 * Rejects a null or negative value with the profile-required message; zero and positive ints pass.
 */
using System.Globalization;
using System.Windows.Controls;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    public class ProfileRule : ValidationRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Non-null values must be boxed ints for the unboxing cast.
            if (value == null || (int) value < 0)
            {
                return new ValidationResult(false, Resources.ValidationProfileRequiredMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
