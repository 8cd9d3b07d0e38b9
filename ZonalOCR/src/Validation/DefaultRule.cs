/*
 * Applies the route name check only to the Path binding of an enabled default route. The public
 * Validate reads the bound RouteView straight from the BindingExpression and takes the full
 * binding path as the property name. A private overload then decides whether to delegate to
 * RouteNameRule, whose check reads the route's Name rather than the value passed in.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using BusinessLogic.Enums;
using ZonalOCR.Models;

namespace ZonalOCR.Validation
{
    public class DefaultRule : RouteNameRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if(value is BindingExpression bindingExpression)
            {
                if (bindingExpression.DataItem is RouteView routeView)
                {
                    // Unlike RoutingValidationRule, the whole path string is kept and no prefix is
                    // trimmed, so only a path of exactly "Path" matches nameof(RouteView.Path).
                    var propertyName =
                        bindingExpression.ParentBinding != null && bindingExpression.ParentBinding.Path != null ? bindingExpression.ParentBinding.Path.Path : null;
                    var sourceValue = routeView.GetType().GetProperty(propertyName).GetValue(routeView);

                    return Validate(routeView, propertyName, sourceValue, cultureInfo);
                }
            }

            // Anything that is not a BindingExpression over a RouteView passes.
            return ValidationResult.ValidResult;
        }

        ValidationResult Validate(RouteView routeView, string propertyName, object sourceValue, CultureInfo cultureInfo)
        {
            if (routeView.RouteType == RouteType.Default && routeView.IsEnabled && propertyName == nameof(RouteView.Path))
                return base.Validate(routeView, propertyName, sourceValue, cultureInfo);

            return ValidationResult.ValidResult;
        }
    }
}
