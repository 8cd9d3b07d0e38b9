/*
 * Reports the routing view valid only when both child controls implement IValidatableView and each
 * of them reports valid.
 */
using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    public partial class AutomatedRouting : UserControl, IValidatableView
    {
        public AutomatedRouting()
        {
            InitializeComponent();
        }

        public bool IsValid()
        {
            IValidatableView locationValidatable = ctrlLocation as IValidatableView;
            IValidatableView storeFileValidatable = ctrlStoreFile as IValidatableView;

            // The && chain stops at the first failure, so an invalid location leaves the
            // store-file control unchecked.
            return locationValidatable != null && storeFileValidatable != null &&
                locationValidatable.IsValid() &&
                storeFileValidatable.IsValid();
        }
    }
}
