namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu 
    {
        #region Constructors

        /// <summary>
        /// Builds the named list box declared in the markup; nothing else is set here.
        /// </summary>
        public MainMenu()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
