using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// The About page of the settings (AboutSettingsModel): version, homepage and support links.
    /// </summary>
    public partial class AboutSettings : UserControl
    {
        public AboutSettings()
        {
            InitializeComponent();
        }
    }
}
