/*
 * Validates a whole binding group rather than one bound property. When the group's first item is
 * an ActionEditorModel whose RouteView is a drawer or folder route with a Find action searching
 * ByFormFields, it fails unless some form field is checked. Any other value, an empty group or any
 * other route combination passes.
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
    internal class FindByFormFieldsRule : ValidationRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // This is a group rule: the first bound item must be an ActionEditorModel with a
            // RouteView.
            if (value is BindingGroup grp            
                && grp.Items.Count > 0 
                && grp.Items[0] is ActionEditorModel editor                
                && editor.RouteView is RouteView routeView)
            {
                // A drawer or folder route with a Create action, or a Find by another
                // SearchMethod, skips the field check.
                if ((routeView.RouteType == RouteType.Drawer ||
                     routeView.RouteType == RouteType.Folder) &&
                     routeView.ActionType == ActionType.Find &&
                     routeView.SearchMethod == SearchMethod.ByFormFields)
                {
                    // Finding by form fields needs at least one checked field.
                    if (routeView.FormFields.Where(ff => ff.IsChecked).Count() == 0)
                    {
                        // An empty FormFields collection also gives a count of 0 and fails.
                        return new ValidationResult(false, Resources.ValidationRouteFindByFormFieldsRequiredMessage);
                    }
                }
            }
       
            return ValidationResult.ValidResult;
        }
    }
}
