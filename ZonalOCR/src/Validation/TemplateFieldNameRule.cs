/*
 * Checks a new template field name. It must be non-empty, and it must not equal the FieldName of
 * any FieldView in CurrentFormFieldsCollection once both sides are lowercased.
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
    public class TemplateFieldNameRule : ValidationRule
    {
        /// <summary>
        /// Current form fields source
        /// </summary>
        public CollectionViewSource CurrentFormFieldsCollection { get; set; }

        /// <summary>
        /// Validation method
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty((string) value))
            {
                return new ValidationResult(false, Resources.ValidationFieldNameIsRequired);
            }

            var existingTemplateFields = (ObservableCollection<FieldView>) CurrentFormFieldsCollection.Source;
            // Example: entering "Total" fails when a field named "TOTAL" exists, since both lower
            // to "total".
            if (existingTemplateFields != null && existingTemplateFields.Any(item => item.FieldName.ToLower() == value.ToString().ToLower()))
            {
                return new ValidationResult(false, Resources.ValidationFieldNameAlreadyExists);
            }

            return ValidationResult.ValidResult;
        }
    }
}
