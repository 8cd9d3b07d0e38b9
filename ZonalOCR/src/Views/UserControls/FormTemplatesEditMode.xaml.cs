/*
 * Code-behind for the edit-mode template view that only loads its XAML.
 */
using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    public partial class FormTemplatesEditMode : UserControl
    {
        public FormTemplatesEditMode()
        {
            InitializeComponent();
        }
    }
}
