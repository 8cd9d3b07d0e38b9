/*
 * Code-behind for a template preview control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    public partial class TemplatePreview : UserControl
    {
        public TemplatePreview()
        {
            InitializeComponent();
        }
    }
}
