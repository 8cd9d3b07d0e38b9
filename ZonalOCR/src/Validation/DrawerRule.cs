/*
 * Fails a drawer route with an ExactLocation action whose AldenoRouteId is negative, giving a
 * resource message; every other RouteView passes, and propertyName, sourceValue and the culture
 * are not read.
 */
using System.Globalization;
using System.Windows.Controls;
using BusinessLogic.Enums;
using ZonalOCR.Models;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    public class DrawerRule : RoutingValidationRule
    {
        /// <inheritdoc />
        protected override ValidationResult Validate(RouteView sourceItem, string propertyName, object sourceValue, CultureInfo cultureInfo)
        {
            // A negative AldenoRouteId means no drawer is selected for a route-to-drawer action.
            if (sourceItem.RouteType == RouteType.Drawer && 
                sourceItem.ActionType == ActionType.ExactLocation && 
                sourceItem.AldenoRouteId < 0)
            {
                // An AldenoRouteId of zero is not negative, so it passes here.
                return new ValidationResult(false, Resources.ValidationDrawerRoutePathRequiredMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
