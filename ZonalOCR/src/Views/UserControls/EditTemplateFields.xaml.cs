/*
 * Checks the field-name textboxes inside the fields list box for WPF validation errors and returns
 * false at the first one found.
 */
using System.Windows;
using System.Windows.Controls;
using ZonalOCR.Helpers;

namespace ZonalOCR.Views.UserControls
{
    public partial class EditTemplateFields : UserControl, IValidatableView
    {
        public EditTemplateFields()
        {
            InitializeComponent();
        }

        public bool IsValid()
        {
            // Only existing error flags are read, because no binding source is updated here; an
            // empty list counts as valid.
            for (int i = 0; i < lbxFields.Items.Count; i++)
            {
                ListBoxItem lbItem = lbxFields.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                // ContainerFromIndex returns null for items whose container has not been
                // generated, so those rows are skipped and count as valid.
                if (lbItem != null)
                {
                    // Check each field name textbox for validation errors.
                    ContentPresenter userControlContent = VisualHelper.FindVisualChild<ContentPresenter>(lbItem);
                    if (userControlContent != null)
                    {
                        DataTemplate dataTemplate = userControlContent.ContentTemplate;
                        if (dataTemplate != null)
                        {
                            // FindName resolves the name within the template instance applied to
                            // this presenter, not across the whole control.
                            TextBox tbFieldName = (TextBox)dataTemplate.FindName("tbFieldName", userControlContent);
                            if (tbFieldName != null && System.Windows.Controls.Validation.GetHasError(tbFieldName))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
    }
}
