using System;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using weldeRel.Classes.AldenoTool;
using weldeRel.GUI;
using weldeRel.Util;

namespace melvaLia.GUI
{
    /// <summary>
    /// Lists the servers registered to the user's account with the maker's registration service
    /// (IAldenoService.GetServers, endpoint "IAldenoService" of the application's configuration),
    /// so the server settings can take the registration of the one chosen.
    /// </summary>
    public partial class UserControlDownloadKeys : UserControl, IClosableInPageControl
    {
        public event Action<bool> CloseOutAction = delegate { };

        public UserControlDownloadKeys()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The registration chosen; read after the control closed with true.
        /// </summary>
        public AldenoServerRegistration SelectedServer { get; private set; }

        private void btnGetServers_Click(object sender, RoutedEventArgs e)
        {
            string userName = txtUserName.Text;
            string password = pwdPassword.Password;
            txtError.Visibility = Visibility.Collapsed;
            waitDlg.Visibility = Visibility.Visible;

            Task.Factory.StartNew(() =>
            {
                AldenoServerRegistration[] servers = null;
                string error = null;
                ChannelFactory<IAldenoService> factory = null;
                try
                {
                    factory = new ChannelFactory<IAldenoService>("IAldenoService");
                    servers = factory.CreateChannel().GetServers(userName, password);
                    factory.Close();
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteException(ex);
                    error = "The registered servers could not be read. Please check the account and the connection.";
                    if (factory != null)
                        factory.Abort();
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    waitDlg.Visibility = Visibility.Collapsed;
                    lstServers.ItemsSource = servers;
                    if (error != null)
                    {
                        txtError.Text = error;
                        txtError.Visibility = Visibility.Visible;
                    }
                }));
            });
        }

        private void lstServers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedServer = lstServers.SelectedItem as AldenoServerRegistration;
            btnOk.IsEnabled = SelectedServer != null;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            SelectedServer = null;
            CloseOutAction(false);
        }

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Download Keys"; }
            set { }
        }

        #endregion
    }
}
