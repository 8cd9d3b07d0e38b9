/*
 * Shows the client version and, when logging out is allowed, the server name, address and version.
 * It also opens web pages from its links. The website and manual handlers pass URLs read from
 * resources to a launcher helper. The release-notes link starts a fixed URL directly and shows a
 * message if that fails. The host listens to CloseOutAction to close the control, and Cancel
 * raises it with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using weldeRel.Ext;
using weldeRel.GUI;

using melvaLia.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlAbout.xaml
    /// </summary>
    public partial class UserControlAbout : UserControl, IClosableInPageControl
    {
        private const string releaseNotesURL = "http://www.vendor-site.example/desktop-release-notes/";


        private string urlWebsite = "AboutWebsiteUrl".GetStringFromResource();
        private string urlOnlineManual = "AboutHelpManualUrl".GetStringFromResource();

        /// <summary>
        /// Starts as a no-op lambda so Cancel_Click can raise it without a null check even when no
        /// host has subscribed.
        /// </summary>
        public event Action<bool> CloseOutAction = b => { };

        public UserControlAbout()
        {
            InitializeComponent();

            txtVersion.Text = weldeRel.Settings.ClientSettings.Instance.ClientVersion;
            // Server details are filled only when LogOutAlowed is true; otherwise the panel
            // collapses and its text blocks stay empty.
            pnlServerInfo.Visibility = weldeRel.GUI.aldenoCommands.LogOutAlowed ? Visibility.Visible : Visibility.Collapsed;
            if (pnlServerInfo.Visibility == Visibility.Visible)
            {
                txtServerName.Text = weldeRel.Settings.ServerSettings.Instance.ServerName;
                // Joins the most recent server's address and port with a colon, e.g. address srv
                // and port 8080 give srv:8080.
                txtServerAddress.Text = string.Format("{0}:{1}", weldeRel.Settings.UserSettings.Instance.MostRecentServer.Address, weldeRel.Settings.UserSettings.Instance.MostRecentServer.Port );
                txtServerVersion.Text = weldeRel.Settings.ServerSettings.Instance.ServerVersion;
            }
        }
         
       
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            
            CloseOutAction(false);
        }
              
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            weldeRel.Util.AldenoUtil.LaunchWebSite(urlWebsite);
        }

        private void lnkOnlineManual_Click(object sender, RoutedEventArgs e)
        {
           weldeRel.Util.AldenoUtil.LaunchWebSite(urlOnlineManual);
        }

        /// <summary>
        /// A click anywhere on the dock panel opens the online manual, the same as its link does.
        /// </summary>
        private void DockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            weldeRel.Util.AldenoUtil.LaunchWebSite(urlOnlineManual);
        }

        #region IClosableInPageControl

        public Window CurentWindow { get; set; }
        

        public string Title
        {
            get
            {
                return "AboutTitle".GetStringFromResource();
            }
            // The setter ignores the value, so the title always comes from the AboutTitle
            // resource.
            set
            {

            }
        }


        #endregion

        private void hlReleaseNotes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(releaseNotesURL);
            }
            catch
            {
                // The resource string is used as a format string, with the release-notes URL
                // passed as its argument.
                MessageBox.Show(string.Format("InfoWindowCantLaunchBrowser".GetStringFromResource(), releaseNotesURL));
            }
        }

    }
}
