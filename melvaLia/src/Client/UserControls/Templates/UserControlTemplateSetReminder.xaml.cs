/*
 * Lets the user pick a reminder date for the template wizard, starting from the stored user
 * setting or from the current time. A date on or after today closes the control through
 * CloseOutAction and then passes the date to SetReminderComplete. An earlier or empty date keeps
 * the control open and shows a warning, which the picker's change handler also shows or hides as
 * the selection moves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using System.Windows.Threading;

using Infragistics.Windows.Editors;
using Infragistics.Windows.DataPresenter;

using weldeRel;
using weldeRel.Settings;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls.Templates
{
    /// <summary>
    /// Interaction logic for UserControlTemplateSetReminder.xaml
    /// </summary>
    public partial class UserControlTemplateSetReminder : UserControl, IClosableInPageControl
    {
        public UserControlTemplateSetReminder()
        {
            InitializeComponent();

            if(UserSettings.Instance.TemplateWizardReminderDate != null && UserSettings.Instance.TemplateWizardReminderDate != "")
            {
               // The stored setting is a string parsed with Convert.ToDateTime, so it must be in a
               // format the current culture accepts, or the constructor throws.
               DateTime reminderDate = Convert.ToDateTime(UserSettings.Instance.TemplateWizardReminderDate);
               setReminderDatePicker.SelectedDate = reminderDate;
            }
            else
            {
                setReminderDatePicker.SelectedDate = DateTime.Now;
            }
        }

        public event Action<DateTime?> SetReminderComplete;

        private void btnSetReminder_Click(object sender, RoutedEventArgs e)
        {
            SetTheReminderDate();
        }

        private void SetTheReminderDate()
        {
            // A null SelectedDate compares false and goes to the warning branch. A date equal to
            // DateTime.Today passes, so the earliest accepted date is today itself.
            if (setReminderDatePicker.SelectedDate >= DateTime.Today)
            {
                // Closing is signalled before the result event, so CloseOutAction handlers run
                // first.
                CallClosing(false);
                if (SetReminderComplete != null)
                {
                    SetReminderComplete(setReminderDatePicker.SelectedDate);
                }
            }
            else
            {
                setReminderMessageTextBx.Visibility = Visibility.Visible;
                messageTxtBx.Text = "You must select a date that is later than today.";
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes the control without raising SetReminderComplete.
            CallClosing(false);
        }

        private void setReminderDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (setReminderDatePicker.SelectedDate >= DateTime.Today)
            {
                setReminderMessageTextBx.Visibility = Visibility.Collapsed;
            }
            else
            {
                setReminderMessageTextBx.Visibility = Visibility.Visible;
                messageTxtBx.Text = "You must select a date that is later than today.";
            }
        }


        #region IClosableInPageControl Members


        public event Action<bool> CloseOutAction;
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        public Window CurentWindow { get; set; }

        public string Title { get { return "Set Template Reminder Date"; } set { } }
        #endregion
       
    }
}
