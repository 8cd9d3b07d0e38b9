namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings 
    {
        #region Constructors

        /// <summary>
        /// Builds the container into which each settings page is placed.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
