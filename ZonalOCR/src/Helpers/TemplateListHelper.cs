/*
 * Checks saved form templates against their linked profiles and records the first problem found in
 * each form's FormError. The check order is: a missing or deleted profile, then more text fields
 * than profile attributes, then field names not found among the attributes' display names, then
 * required attributes with no placed field.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DataAccess.EntityModel;
using weldeRel.Data.Profiling;
using ZonalOCR.Constants;
using ZonalOCR.DataAccess;
using ZonalOCR.Models;

namespace ZonalOCR.Helpers
{
    public class TemplateListHelper
    {
        public static void CheckAllTemplates(IDataService dataService, ObservableCollection<FormView> forms)
        {
            foreach (var form in forms)
            {
                CheckTemplate(dataService, form);
            }
        }

        public static void CheckTemplate(IDataService dataService, FormView form)
        {
            // The error is reset first, so a form that now passes loses an earlier error.
            form.FormError = FormError.None;
            if (form.ProfileId == null)
            {
                form.FormError = FormError.ProfileRemoved;
                return;
            }

            AldenoProfile profile = dataService.GetProfileById(form.ProfileId.Value);

            if (profile == null)
            {
                form.FormError = FormError.ProfileRemoved;
                return;
            }

            // If a form has more fields than the profile has attributes, at least one field cannot
            // match. The name check is skipped in that case.
            if (form.TextFields.Count() > profile.Attributes.Count)
            {
                form.FormError = FormError.FieldsRemoved;
                return;
            }
            
            foreach (var field in form.TextFields)
            {
                if (!profile.Attributes.Any(f => f.DisplayName == field.Name))
                {
                    form.FormError = FormError.FieldsRemoved;
                    // This does not return. The required-field check still runs, and if it fails
                    // its result replaces FieldsRemoved.
                    break;
                }
            }

            if (!CheckProfileRequiredFields(form, profile))
            {
                form.FormError = FormError.RequiredFieldsNotSet;
                return;
            }
        }

        /// <summary>
        /// Returns false if any required attribute has no text field with the same name, or if that
        /// field's X is null, which counts as not placed on the form.
        /// </summary>
        private static bool CheckProfileRequiredFields(FormView form, AldenoProfile newProfile)
        {
            foreach (var attr in newProfile.Attributes.Where(attr => attr.Required))
            {
                var field = form.TextFields.FirstOrDefault(item => item.Name == attr.DisplayName);

                if (field == null || field.X == null)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
