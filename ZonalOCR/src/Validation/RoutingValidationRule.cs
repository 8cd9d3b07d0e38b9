/*
 * Base class for rules that validate a RouteView reached through an ActionEditorModel binding.
 * Validation runs at the UpdatedValue step, so WPF passes the BindingExpression instead of the raw
 * value. Validate takes the last segment of the binding path and reads that property from the
 * RouteView by reflection. It then hands the route, property name and current value to the
 * abstract overload that subclasses implement.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using ZonalOCR.Models;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Validation
{
    public abstract class RoutingValidationRule : ValidationRule
    {
        private const char PathPropertySeparator = '.';

        /// <summary>
        /// The second argument makes the rule also run when the target is updated from the source,
        /// not only on user edits.
        /// </summary>
        public RoutingValidationRule() : base(ValidationStep.UpdatedValue, true)
        {
        }

        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is BindingExpression bindingExpression)
            {
                if (bindingExpression.DataItem is ActionEditorModel actionEditorModel)
                {
                    var propertyName =
                        bindingExpression.ParentBinding != null && bindingExpression.ParentBinding.Path != null
                            ? ExtractPropertyName(bindingExpression.ParentBinding.Path.Path)
                            : null;
                    var sourceValue = actionEditorModel.RouteView.GetType().GetProperty(propertyName)
                        .GetValue(actionEditorModel.RouteView);
                    return Validate(actionEditorModel.RouteView, propertyName, sourceValue, cultureInfo);
                }
            }

            return ValidationResult.ValidResult;
        }

        protected abstract ValidationResult Validate(RouteView sourceItem, string propertyName, object sourceValue, CultureInfo cultureInfo);

        protected string ExtractPropertyName(string path)
        {
            // Example: "RouteView.Name" gives "Name". A path with no dot gives LastIndexOf of -1,
            // so the substring starts at 0 and the whole path is kept.
            return path.Substring(path.LastIndexOf(PathPropertySeparator) + 1);
        }
    }
}
