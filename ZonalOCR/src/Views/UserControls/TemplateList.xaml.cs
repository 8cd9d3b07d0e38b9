/*
 * Code-behind for a template list control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    public partial class TemplateList : UserControl
    {
        public TemplateList()
        {
            InitializeComponent();
        }
    }
}
