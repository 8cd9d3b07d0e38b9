/*
 * Checks a new profile name. It must be non-empty, and it must not match any existing ProfileView
 * name in CurrentProfileCollection, compared after lowercasing both sides.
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
    public class ProfileNameRule : ValidationRule
    {
        /// <summary>
        ///     Current profile list source
        /// </summary>
        public CollectionViewSource CurrentProfileCollection { get; set; }

        /// <inheritdoc />
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty((string) value))
            {
                return new ValidationResult(false, Resources.ValidationProfileNameIsRequiredMessage);
            }

            var profileList = (ObservableCollection<ProfileView>) CurrentProfileCollection.Source;

            // ToLower uses the current culture. For example, "Daily" is rejected when "daily"
            // already exists, because both lower to "daily".
            if (profileList != null && profileList.Any(item => item.Name.ToLower() == value.ToString().ToLower()))
            {
                return new ValidationResult(false, Resources.ValidationProfileNameAlreadyExist);
            }

            return ValidationResult.ValidResult;
        }
    }
}
