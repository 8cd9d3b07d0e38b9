/*
 * Group-level rule with the same entry test as the form-fields rule. For drawer or folder routes
 * that Find ByProfileFields it reports at most one error: a missing profile first, then the lack
 * of any mapped profile field. Everything else passes.
 */
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using BusinessLogic.Enums;
using ZonalOCR.Models;
using ZonalOCR.Properties;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Validation
{
    public class FindByProfileFieldsRule : ValidationRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is BindingGroup grp            
                && grp.Items.Count > 0 
                && grp.Items[0] is ActionEditorModel editor                
                && editor.RouteView is RouteView routeView)
            {
                if ((routeView.RouteType == RouteType.Drawer ||
                     routeView.RouteType == RouteType.Folder) &&
                     routeView.ActionType == ActionType.Find &&
                     routeView.SearchMethod == SearchMethod.ByProfileFields)
                {
                    // Zero ProfileId is taken as no profile and is reported before the field
                    // check.
                    if (routeView.ProfileId == 0)
                    {
                        return new ValidationResult(false, Resources.ValidationRouteProfileRequiredMessage);
                    }

                    // A FieldId of zero or more is a mapped profile field; at least one is
                    // required.
                    if (routeView.ProfileFields.Where(pf => pf.FieldId >= 0).Count() == 0)
                    {
                        // For example, fields with FieldIds -1 and -1 count 0 and fail, while -1
                        // and 0 count 1 and pass.
                        return new ValidationResult(false, Resources.ValidationRouteFindByProfileFieldsRequiredMessage);
                    }
                }
            }

            // A value that is not a BindingGroup, such as a single binding expression, passes
            // here.
            return ValidationResult.ValidResult;
        }
    }
}
