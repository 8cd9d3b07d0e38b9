/*
 * Thin page around the ucLoginInstance control. It reads the chosen server, user name, password
 * and auto-login flag straight from the control. Error display changes are queued on the page's
 * dispatcher, so they apply asynchronously after the call returns.
 */
using System;
using System.Windows.Controls;
using melvaLia.GUI.Client;
using pelvaLia;

namespace selnoTo.Pages
{
    /// <summary>
    /// Interaction logic for pageLogin.xaml
    /// </summary>
    public partial class pageLogin : Page
    {
        public pageLogin()
        {
            InitializeComponent();
        }

        public string SelectedServerIP
        {
            get
            {
                return ucLoginInstance.SelectedServerIP;
            }
        }

        public int SelectedServerPort
        {
            get
            {
                return ucLoginInstance.SelectedServerPort;
            }
        }

        public ServerInfo SelectedServer
        {
            get
            {
                return ucLoginInstance.SelectedServer;
            }
        }

        public string UserName
        {
            get { return ucLoginInstance.UserName; }
            set { ucLoginInstance.UserName = value; }
        }

        public string Password
        {
            // Read-only here; the page offers no way to set the password.
            get { return ucLoginInstance.Password; }
        }

        public bool PerformAutoLogin
        {
            get
            {
                return ucLoginInstance.PerformAutoLogin;
            }

            set
            {
                ucLoginInstance.PerformAutoLogin = value;
            }
        }

        public void LoginErrorDisplay(string errorText)
        {
            // The error text is captured by the closure and shown once the dispatcher runs the
            // queued action, which may happen after this method has returned.
            this.Dispatcher.BeginInvoke(new Action(() => { ucLoginInstance.LoginErrorDisplay(errorText); }));
        }

        public void LoginErrorHide()
        {
            // Hiding is done through the control's MakeUserNameErrorColaps and is queued in the
            // same way as the display call.
            this.Dispatcher.BeginInvoke(new Action(() => { ucLoginInstance.MakeUserNameErrorColaps(); }));
        }
        
    }
}
