
/*
 * Code-behind for the general settings view that checks its two optional text fields before the
 * settings are accepted.
 */
namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// Interaction logic for GeneralSettings.xaml
    /// </summary>
    public partial class GeneralSettings : IValidatableView
    {
        #region Constructors

        public GeneralSettings()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Checks each field only when its checkbox is ticked; an unticked or indeterminate box
        /// counts as no error. UpdateSource pushes the current text into the bound source so its
        /// validation runs now, and the result is read from Validation.HasError. For example, a
        /// ticked store field with an error and an unticked folder box return false.
        /// </summary>
        public bool IsValid()
        {
            bool hasStoreNotIdentifiedError = false;
            if (chbStoreNotIdentified.IsChecked.GetValueOrDefault())
            {
                tbStoreNotIdentified.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                hasStoreNotIdentifiedError = System.Windows.Controls.Validation.GetHasError(tbStoreNotIdentified);
            }
            
            bool hasWatchedFolderError = false;
            if (chbEnableWatchedFolder.IsChecked.GetValueOrDefault())
            {
                tbWatchedFolderPath.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                hasWatchedFolderError = System.Windows.Controls.Validation.GetHasError(tbWatchedFolderPath);
            }

            return !hasStoreNotIdentifiedError && !hasWatchedFolderError;
        }

        #endregion Methods
    }
}
