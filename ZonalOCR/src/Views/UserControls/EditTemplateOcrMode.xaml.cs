using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// The OCR mode page of the template editor (EditTemplateOcrModeModel).
    /// </summary>
    public partial class EditTemplateOcrMode : UserControl
    {
        public EditTemplateOcrMode()
        {
            InitializeComponent();
        }
    }
}
