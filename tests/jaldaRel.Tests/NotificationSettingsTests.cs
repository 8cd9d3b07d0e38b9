using weldeRel.Classes.Util;
using Xunit;

namespace jaldaRel.Tests
{
    // The options window copies its check boxes into QuickBooksSettings and saves them; the add-in
    // reads them back with a new QuickBooksSettings on every event.
    public class NotificationSettingsTests
    {
        private static void SetAll(QuickBooksSettings s, bool bill, bool customer, bool employee, bool invoice,
            bool purchaseOrder, bool receivePayment, bool salesOrder, bool vendor)
        {
            s.NotifyBill = bill;
            s.NotifyCustomer = customer;
            s.NotifyEmployee = employee;
            s.NotifyInvoice = invoice;
            s.NotifyPurchaseOrder = purchaseOrder;
            s.NotifyReceivePayment = receivePayment;
            s.NotifySalesOrder = salesOrder;
            s.NotifyVendor = vendor;
        }

        [Fact]
        public void SavedNotificationsAreLoadedByTheNextSettings()
        {
            var original = new QuickBooksSettings();
            try
            {
                var settings = new QuickBooksSettings();
                SetAll(settings, false, true, false, true, false, true, false, true);
                settings.SaveSettings();

                var loaded = new QuickBooksSettings();

                Assert.False(loaded.NotifyBill);
                Assert.True(loaded.NotifyCustomer);
                Assert.False(loaded.NotifyEmployee);
                Assert.True(loaded.NotifyInvoice);
                Assert.False(loaded.NotifyPurchaseOrder);
                Assert.True(loaded.NotifyReceivePayment);
                Assert.False(loaded.NotifySalesOrder);
                Assert.True(loaded.NotifyVendor);
            }
            finally
            {
                original.SaveSettings();
            }
        }

        [Fact]
        public void SavingKeepsTheStoredAddinVersion()
        {
            var settings = new QuickBooksSettings();
            string version = settings.Version;
            settings.Version = "0.1";
            settings.SaveSettings();

            Assert.Equal(version, new QuickBooksSettings().Version);
        }

        [Fact]
        public void SavingAfterTheKeyWasDeletedWritesTheSettings()
        {
            var original = new QuickBooksSettings();
            try
            {
                var settings = new QuickBooksSettings();
                QuickBooksSettings.DeleteRegistryKeys();
                SetAll(settings, false, true, false, true, false, true, false, true);
                settings.SaveSettings();

                var loaded = new QuickBooksSettings();

                Assert.False(loaded.NotifyBill);
                Assert.True(loaded.NotifyCustomer);
                Assert.False(loaded.NotifySalesOrder);
                Assert.True(loaded.NotifyVendor);
            }
            finally
            {
                QuickBooksSettings.CreateRegistryKeys();
                original.SaveSettings();
            }
        }
    }
}
