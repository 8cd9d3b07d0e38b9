/*
 * Shows a reminder that asks the user whether to check out before continuing, and reports the
 * choice to its host. The Continue and Check Out buttons record the choice in CheckOut and close
 * with true, while Cancel closes with false. The host learns of the close through CloseOutAction.
 * The checkbox writes the user setting that controls whether this reminder is shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlCheckOutReminder.xaml
    /// </summary>
    public partial class UserControlCheckOutReminder : UserControl, IClosableInPageControl
    {

        /// <summary>
        /// Cancel leaves this unchanged, so read it only after a true close result.
        /// </summary>
        public bool CheckOut { get; private set; }

        public UserControlCheckOutReminder()
        {
            this.InitializeComponent();
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            
            CheckOut = false;
            CallClosing(true);
        }

        private void btnCheckOut_Click(object sender, RoutedEventArgs e)
        {
            CheckOut = true;
            CallClosing(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CallClosing(false);
            
        }

        #region IClosableInPageControl      

        public event Action<bool> CloseOutAction;
        /// <summary>
        /// Without a subscriber, a button click records the choice but nothing closes.
        /// </summary>
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction(result);

        }

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "CheckOutReminderWindowTitle".GetStringFromResource(); }
            // Assignments are ignored because the title always comes from the resource lookup.
            set {}
        }

        #endregion

        /// <summary>
        /// Checking the box turns the reminder off in the shared user settings, and unchecking it
        /// turns the reminder back on.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            weldeRel.Settings.UserSettings.Instance.ShowCheckOutReminder = false;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            weldeRel.Settings.UserSettings.Instance.ShowCheckOutReminder = true;
        }
    }
}
