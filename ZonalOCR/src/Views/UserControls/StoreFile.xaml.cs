/*
 * Validates the default file name textbox by pushing its text through the binding and then reading
 * its WPF error flag.
 */
using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    public partial class StoreFile : UserControl, IValidatableView
    {
        public StoreFile()
        {
            InitializeComponent();
        }

        private void UpdateSource()
        {
            tbDefaultNameForFile.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        public bool IsValid()
        {
            // Updating the source first makes the error flag reflect the current text.
            UpdateSource();
            return !System.Windows.Controls.Validation.GetHasError(tbDefaultNameForFile);
        }
    }
}
