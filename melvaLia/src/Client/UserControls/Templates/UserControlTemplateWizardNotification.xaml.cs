/*
 * Shows a notification offering the template wizard, a chosen reminder date, or a fixed "don't
 * remind" date kept in user settings. Each of these paths closes the host by passing false to
 * CloseOutAction. The wizard only starts when the caller has set hasCabinetStructure to true and
 * at least one template exists. It runs in a modal dialog whose title and position it can change,
 * and closing that dialog raises RefreshCabinets.
 */
using System;
using System.Windows;
using weldeRel.GUI;
using weldeRel.Settings;

namespace melvaLia.GUI.Client.UserControls.Templates
{
    /// <summary>
    /// Interaction logic for UserControlTemplateWizardNotification.xaml
    /// </summary>
    public partial class UserControlTemplateWizardNotification : IClosableInPageControl
    {
        /// <summary>
        /// The host must set this before the start button is clicked; when it is false the wizard
        /// is refused with a message.
        /// </summary>
        public bool hasCabinetStructure;
        /// <summary>
        /// Keeps the wizard dialog so the title and location handlers can change it after it is
        /// created.
        /// </summary>
        WindowModalDialog wmdl;

        public UserControlTemplateWizardNotification()
        {
            InitializeComponent();

        }

        private void btnDontRemind_Click(object sender, RoutedEventArgs e)
        {
            // In months 1 to 3 the reminder moves to 1 September of this year, and in months 9 to
            // 12 to 1 September of next year, so a November click gives the following September.
            // In months 4 to 8 neither branch runs, so the stored date stays as it was, but
            // settings are still saved and the control still closes.
            if (DateTime.Now.Month <= 3 && DateTime.Now.Month >= 1)
            {
                UserSettings.Instance.TemplateWizardReminderDate = new DateTime(DateTime.Now.Year, 9, 1).ToString();
            }
            if (DateTime.Now.Month >= 9 && DateTime.Now.Month <= 12)
            {
                UserSettings.Instance.TemplateWizardReminderDate = new DateTime(DateTime.Now.Year + 1, 9, 1).ToString();
            }

            UserSettings.Instance.SaveSettingsToDisk();

            CallClosing(false);
        }

        private void btnStartTutorial_Click(object sender, RoutedEventArgs e)
        {
            if (hasCabinetStructure)
            {
                //Launch template wizard.
                var wizard = new UserControlTemplateWizardDriver();
                wmdl = new WindowModalDialog(wizard, "Step 1 of 3: Select Template");
                if (wizard.ucUpdateTemplateSelectTemplate.Templates.Count > 0)
                {
                    wizard.UpdateTitle += ucEditTemplate_UpdateTitle;
                    wizard.ResetWindowLocation += ucEditTemplate_ResetWindowLocation;
                    // The notification is closed before the wizard is shown, so it does not wait
                    // for the modal wizard to return.
                    CallClosing(false);
                    wmdl.Closing += new System.ComponentModel.CancelEventHandler(wmdl_Closing);
                    wmdl.ShowDialog(Application.Current.MainWindow);
                }
                else
                {
                    MessageBox.Show("No templates were found. Please create a template to continue.", "No Templates");
                }
            }
            else
            {
                MessageBox.Show("No folder structure was found. Please create a folder structure to continue.", "No Folder Structure");
            }
        }

        void ucEditTemplate_ResetWindowLocation()
        {
            wmdl.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        void ucEditTemplate_UpdateTitle(string obj)
        {
            wmdl.dTitle = obj;
        }

        void wmdl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // RefreshCabinets is raised without a null check, so a handler must be attached before
            // the wizard dialog closes.
            RefreshCabinets();
        }

        public event Action RefreshCabinets;

        private void btnRemindLater_Click(object sender, RoutedEventArgs e)
        {
            ucUpdateTemplateSelectTemplate_SetReminder();
        }

        private void ucUpdateTemplateSelectTemplate_SetReminder()
        {
            var ucReminder = new UserControlTemplateSetReminder();
            ucReminder.SetReminderComplete += ucReminder_SetReminderComplete;
            new WindowModalDialog(ucReminder, "Set Reminder Date").ShowDialog(Application.Current.MainWindow);
        }

        void ucReminder_SetReminderComplete(DateTime? date)
        {
            // The date is stored as culture-formatted text, as on the don't-remind path, and saved
            // at once.
            UserSettings.Instance.TemplateWizardReminderDate = date.ToString();
            UserSettings.Instance.SaveSettingsToDisk();
            CallClosing(false);
        }

        public event Action<bool> CloseOutAction;

        private void CallClosing(bool result)
        {
            // The null check lets the control run when no host has subscribed.
            if (CloseOutAction != null)
            {
                CloseOutAction(result);
            }
        }

        public Window CurentWindow
        {
            get;
            set;
        }

        private string title = "Template Tutorial Notification";

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
    }
}
