using weldeRel.GUI;
using weldeRel.Settings;
using melvaLia.GUI.Client.UserControls.Templates;
using System;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client.UserControls.Administration
{
    /// <summary>
    /// Interaction logic for UserControlNotifyNewlyReleasedVersion.xaml
    /// </summary>
    public partial class UserControlNotifyNewlyReleasedVersion : UserControl, IClosableInPageControl
    {
        public UserControlNotifyNewlyReleasedVersion()
        {
            InitializeComponent();
        }

        /// <summary> This upcall handles the reminder button click event. </summary>

        private void btnReminder_Click(object sender, RoutedEventArgs e)
        {
            UserControlTemplateSetReminder ucReminder = new UserControlTemplateSetReminder();
            ucReminder.SetReminderComplete += new Action<DateTime?>(ucReminder_SetReminderComplete);
            WindowModalDialog data = new WindowModalDialog(ucReminder, "Set Reminder Date");
            data.ShowDialog(Application.Current.MainWindow);
        }

        /// <summary> This upcall handles the close button click event. </summary>

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CallClosing(false);
        }

        /// <summary> This upcall handles the set reminder complete event. </summary>
        ///
        /// <param name="date"> The date. </param>

        private void ucReminder_SetReminderComplete(DateTime? date)
        {
            UserSettings.Instance.NewReleaseReminderDate = date.ToString();
            UserSettings.Instance.SaveSettingsToDisk();
            CallClosing(false);
        }

        
        public event Action<bool> CloseOutAction;

        /// <summary> Calls the closing. </summary>
        ///
        /// <param name="result"> True to result. </param>

        private void CallClosing(bool result)
        {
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

        /// <summary> Gets or sets the title. </summary>
        ///
        /// <value> The title. </value>

        public string Title
        {
            get { return "New Release Available"; }
            set {  }
        }
        

    }
}
