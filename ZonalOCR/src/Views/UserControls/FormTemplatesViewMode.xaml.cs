/*
 * Code-behind for the view-mode template view that only loads its XAML.
 */
using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    public partial class FormTemplatesViewMode : UserControl
    {
        public FormTemplatesViewMode()
        {
            InitializeComponent();
        }
    }
}
