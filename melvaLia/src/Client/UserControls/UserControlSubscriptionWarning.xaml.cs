using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Util;
using weldeRel.GUI;
using weldeRel.Settings;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Tells the user that the subscription is about to run out (or has). The initial warning can
    /// be turned off (UserSettings.HideInitialSubscriptionWarning); the final one shows every
    /// time. The subscription check itself stays with SubscriptionManager: this only informs.
    /// </summary>
    public partial class UserControlSubscriptionWarning : UserControl, IClosableInPageControl
    {
        private readonly bool _isFinalWarning;

        public event Action<bool> CloseOutAction = (b) => { };

        public UserControlSubscriptionWarning(bool isFinalWarning)
        {
            InitializeComponent();

            _isFinalWarning = isFinalWarning;

            int days = SubscriptionManager.Instance.DaysRemaining;
            DateTime expiration = SubscriptionManager.Instance.SusbscriptionExpirationDate();

            if (days > 0)
            {
                txtHeading.Text = string.Format("Your subscription expires in {0} day{1}.", days, days == 1 ? string.Empty : "s");
                txtMessage.Text = string.Format("The subscription ends on {0:d}. Renew it before then to keep full access; after it ends the program works read-only.", expiration.ToLocalTime());
            }
            else
            {
                txtHeading.Text = "Your subscription has expired.";
                txtMessage.Text = "The program works read-only until the subscription is renewed.";
            }

            // Only the first warning can be silenced.
            chkDontShowAgain.Visibility = _isFinalWarning ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (!_isFinalWarning && chkDontShowAgain.IsChecked.GetValueOrDefault())
            {
                UserSettings.Instance.HideInitialSubscriptionWarning = true;
                UserSettings.Instance.SaveSettingsToDisk();
            }

            CloseOutAction(true);
        }

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Subscription"; }
            set { }
        }

        #endregion
    }
}
