using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// The profile and its attribute values in the manual store dialog (EditDocProfileModel).
    /// </summary>
    public partial class EditDocProfile : UserControl
    {
        public EditDocProfile()
        {
            InitializeComponent();
        }
    }
}
