namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// Interaction logic for SettingsMenu.xaml
    /// </summary>
    public partial class SettingsMenu 
    {
        #region Constructors

        /// <summary>
        /// Builds the list box used to pick a settings page.
        /// </summary>
        public SettingsMenu()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
