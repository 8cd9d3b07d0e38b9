/*
 * Lets the user toggle eight notification flags held by a QuickBooksSettings instance: the
 * checkboxes are filled from it when the window loads, then copied back and saved through it on
 * OK, while Cancel closes without touching it.
 */
using System.Windows;
using weldeRel.Classes.Util;

namespace jaldaRel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The load and save paths share this one instance, so OK writes through the same object
        /// whose values were shown.
        /// </summary>
        private readonly QuickBooksSettings settings = new QuickBooksSettings();

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSettings();
        }

        private void LoadSettings()
        {
            //Load the current settings
            cbxBill.IsChecked = settings.NotifyBill;
            cbxCustomer.IsChecked = settings.NotifyCustomer;
            cbxEmployee.IsChecked = settings.NotifyEmployee;
            cbxInvoice.IsChecked = settings.NotifyInvoice;
            cbxPurchaseOrder.IsChecked = settings.NotifyPurchaseOrder;
            cbxReceivePayment.IsChecked = settings.NotifyReceivePayment;
            cbxSalesOrder.IsChecked = settings.NotifySalesOrder;
            cbxVendor.IsChecked = settings.NotifyVendor;
        }

        private void SaveSettings()
        {
            // GetValueOrDefault turns an indeterminate (null) checkbox into false, so each flag
            // gets a plain true or false.
            settings.NotifyBill = cbxBill.IsChecked.GetValueOrDefault();
            settings.NotifyCustomer = cbxCustomer.IsChecked.GetValueOrDefault();
            settings.NotifyEmployee = cbxEmployee.IsChecked.GetValueOrDefault();
            settings.NotifyInvoice = cbxInvoice.IsChecked.GetValueOrDefault();
            settings.NotifyPurchaseOrder = cbxPurchaseOrder.IsChecked.GetValueOrDefault();
            settings.NotifyReceivePayment = cbxReceivePayment.IsChecked.GetValueOrDefault();
            settings.NotifySalesOrder = cbxSalesOrder.IsChecked.GetValueOrDefault();
            settings.NotifyVendor = cbxVendor.IsChecked.GetValueOrDefault();

            // Runs only after all eight flags are copied, so the save sees the complete set of
            // checkbox values.
            settings.SaveSettings();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            Close();
        }

        /// <summary>
        /// Checkbox edits are dropped here, since the settings object is only changed inside
        /// SaveSettings.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
