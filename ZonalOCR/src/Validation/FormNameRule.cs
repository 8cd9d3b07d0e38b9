/*
 * Checks a new form name. It must be non-empty, and it must not equal the Name of any FormView in
 * the collection behind CurrentFormCollection.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using ZonalOCR.Models;
using ZonalOCR.Properties;

namespace ZonalOCR.Validation
{
    public class FormNameRule : ValidationRule
    {
        /// <summary>
        ///     Current form list source
        /// </summary>
        public CollectionViewSource CurrentFormCollection { get; set; }

        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty((string) value))
            {
                return new ValidationResult(false, Resources.ValidationFormNameIsRequiredMessage);
            }

            var formList = (ObservableCollection<FormView>) CurrentFormCollection.Source;

            // This is an exact, case-sensitive match, so "Invoice" and "invoice" count as
            // different names.
            if (formList != null && formList.Any(item => item.Name == (string) value))
            {
                return new ValidationResult(false, Resources.ValidationFormNameAlreadyExists);
            }

            return ValidationResult.ValidResult;
        }
    }
}
