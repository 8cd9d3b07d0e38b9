/*
 * Checks a route's DefaultName as a Windows path when a drawer or folder route finds with
 * CreateNonExistent set, returning whatever message WindowsNameValidator.CheckWindowsPath gives;
 * other routes pass.
 */
using System.Globalization;
using System.Windows.Controls;
using BusinessLogic.Enums;
using ZonalOCR.Models;

namespace ZonalOCR.Validation
{
    public class FolderDefaultNameRule : RouteNameRule
    {
        /// <inheritdoc />
        protected override ValidationResult Validate(RouteView sourceItem, string propertyName, object sourceValue, CultureInfo cultureInfo)
        {
            // The default name matters only when missing folders are created during the find.
            if ((sourceItem.RouteType == RouteType.Drawer
                || sourceItem.RouteType == RouteType.Folder)
                && sourceItem.ActionType == ActionType.Find
                && sourceItem.CreateNonExistent)
            {
                var errorMessage = WindowsNameValidator.CheckWindowsPath(sourceItem.DefaultName);
                // A null or empty message counts as valid, so the error text alone decides the
                // outcome.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return new ValidationResult(false, errorMessage);
                }
                return ValidationResult.ValidResult;
            }

            return ValidationResult.ValidResult;
        }
    }
}
