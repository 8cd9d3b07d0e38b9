/*
 * Validates the template-editing form by forcing its bindings to push the current values to their
 * sources, then reading each control's WPF validation error flag.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZonalOCR.Views.UserControls
{
    public partial class EditTemplate : UserControl, IValidatableView
    {
        public EditTemplate()
        {
            InitializeComponent();
        }

        public bool IsValid()
        {
            tbFormName.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            bool profileComponentsValid = true;
            // The last combo item switches validation to tbNewProfile; for example, with 3 items,
            // indices 0 and 1 validate the combo and index 2 validates the textbox.
            if (cbProfiles.SelectedIndex < cbProfiles.Items.Count - 1)
            {
                cbProfiles.GetBindingExpression(Selector.SelectedIndexProperty).UpdateSource();
                profileComponentsValid = !System.Windows.Controls.Validation.GetHasError(cbProfiles);
            }
            else
            {
                tbNewProfile.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                profileComponentsValid = !System.Windows.Controls.Validation.GetHasError(tbNewProfile);
            }

            tbTemplateFileName.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            // Every source is updated before this check, so all invalid fields show their errors
            // at once rather than one per attempt.
            return !System.Windows.Controls.Validation.GetHasError(tbFormName) 
                && profileComponentsValid
                && !System.Windows.Controls.Validation.GetHasError(tbTemplateFileName);
        }
    }
}
