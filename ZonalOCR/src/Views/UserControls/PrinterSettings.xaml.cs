/*
 * Code-behind for the printer settings view; it only loads the layout defined in XAML.
 */
namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// Interaction logic for PrinterSettings.xaml
    /// </summary>
    public partial class PrinterSettings 
    {
        #region Constructors

        public PrinterSettings()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
