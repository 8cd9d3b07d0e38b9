using System.Windows;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views
{
    /// <summary>
    /// Tells the user the account's template quota is used up, with the sales contacts.
    /// </summary>
    public partial class MeteringLimitDialog : Window
    {
        public MeteringLimitDialog(string header, string message, string subheader, string phoneNumber, string calendarDates, string emailAddress)
        {
            InitializeComponent();
            DataContext = new MeteringLimitDialogModel(header, message, subheader, phoneNumber, calendarDates, emailAddress);
        }
    }
}
