/*
 * Restricts the inherited Windows-safe name check to cabinet routes whose action is Create. Every
 * other combination of route type and action returns a valid result without looking at the name.
 */
using System.Globalization;
using System.Windows.Controls;
using BusinessLogic.Enums;
using ZonalOCR.Models;

namespace ZonalOCR.Validation
{
    public class CabinetNameRule : RouteNameRule
    {
        /// <inheritdoc />
        protected override ValidationResult Validate(RouteView sourceItem, string propertyName, object sourceValue, CultureInfo cultureInfo)
        {
            if(sourceItem.RouteType == RouteType.Cabinet && sourceItem.ActionType == ActionType.Create)
                return base.Validate(sourceItem, propertyName, sourceValue, cultureInfo);

            return ValidationResult.ValidResult;
        }
    }
}
