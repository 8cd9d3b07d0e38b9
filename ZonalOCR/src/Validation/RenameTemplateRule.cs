/*
 * Validates the rename template of a store route. The route arrives either through the inherited
 * action-editor entry point or from the template routes editor, where it is the model's FileStore.
 * The template is checked for Windows-safe naming twice: once as typed, and once after the
 * %FieldName% placeholders of the form's text fields are stripped out.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using DataAccess.EntityModel;
using weldeRel.Ext;
using ZonalOCR.Models;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Validation
{
    public class RenameTemplateRule : RoutingValidationRule
    {
        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is BindingExpression bindingExpression)
            {
                if (bindingExpression.DataItem is EditTemplateRoutesModel editTemplateRoutesModel)
                {
                    var propertyName = bindingExpression.ParentBinding != null && bindingExpression.ParentBinding.Path != null
                        ? ExtractPropertyName(bindingExpression.ParentBinding.Path.Path)
                        : null;

                    // The property is read from FileStore by reflection, using the last segment of
                    // the binding path; for example, "FileStore.RenameTemplate" becomes
                    // "RenameTemplate".
                    var sourceValue = editTemplateRoutesModel.FileStore.GetType().GetProperty(propertyName)
                        .GetValue(editTemplateRoutesModel.FileStore);

                    return Validate(editTemplateRoutesModel.FileStore, propertyName, sourceValue, cultureInfo);
                }
            }
            return ValidationResult.ValidResult;
        }

        /// <inheritdoc />
        protected override ValidationResult Validate(RouteView sourceItem, string propertyName, object sourceValue, CultureInfo cultureInfo)
        {
            if (sourceItem.RouteType == BusinessLogic.Enums.RouteType.Store)
            {
                // The check runs only when renaming is required; a null IsRenameFileRequired
                // counts as false.
                if (sourceItem.Route.IsRenameFileRequired.GetValueOrDefault() && sourceItem.RenameTemplate != null)
                {
                    var renameTemplate = sourceItem.RenameTemplate.Trim();
                    var validStateBeforeChanges = DirectoryExt.IsWindowsSafeName(renameTemplate, false);

                    // Each placeholder built from a text field name is removed, so that only the
                    // literal text around the placeholders is judged in the second check.
                    foreach (var textField in sourceItem.Form.TextFields)
                        renameTemplate = renameTemplate.Replace("%" + textField.Name + "%", string.Empty);

                    var validStateAfterChanges = DirectoryExt.IsWindowsSafeName(renameTemplate, false);

                    // State should vary for the same add and remove same values from the string
                    if (!string.IsNullOrEmpty(validStateAfterChanges) && validStateBeforeChanges == validStateAfterChanges)
                    {
                        // Fails only when the same non-empty message is reported both with and
                        // without placeholders. If stripping clears the message or changes it, the
                        // template passes.
                        return new ValidationResult(false, validStateAfterChanges);
                    }
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
