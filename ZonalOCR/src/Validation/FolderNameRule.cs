/*
 * Runs the inherited name check in two cases: a drawer or folder route being created, or any route
 * whose action is Find with search by name. Every other route, including Find with another search
 * method, passes without checking the name.
 */
using System.Globalization;
using System.Windows.Controls;
using BusinessLogic.Enums;
using ZonalOCR.Models;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    public class FolderNameRule : RouteNameRule
    {
        /// <inheritdoc />
        protected override ValidationResult Validate(RouteView sourceItem, string propertyName, object sourceValue, CultureInfo cultureInfo)
        {
            if (((sourceItem.RouteType == RouteType.Drawer
                 || sourceItem.RouteType == RouteType.Folder) 
                && sourceItem.ActionType == ActionType.Create) 

                ||                  
                (sourceItem.ActionType == ActionType.Find
                && sourceItem.SearchMethod == SearchMethod.ByName))
            {
                return base.Validate(sourceItem, propertyName, sourceValue, cultureInfo);
            }

            return ValidationResult.ValidResult;
        }
    }
}
