/*
 * Rejects a negative cabinet value with the cabinet route-path-required message and accepts zero
 * or any positive value.
 */
using System.Globalization;
using System.Windows.Controls;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    public class CabinetRule : ValidationRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The value is unboxed as long, so the binding must supply a boxed long.
            if ((long) value < 0)
            {
                return new ValidationResult(false, Resources.ValidationCabinetRoutePathRequiredMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
