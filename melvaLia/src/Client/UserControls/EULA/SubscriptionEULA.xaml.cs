/*
 * Shows a subscription licence agreement window and closes it with a true or false DialogResult
 * once a decision is known. With internet access it embeds the agreement page and starts a polling
 * thread that asks the server every 500 ms for the status of the given request ID. Without
 * internet access it shows a clickable link to the same URL instead. The Accept and Decline
 * buttons and the poller all end the dialog through the same two methods. The `isClosed` flag,
 * shared between the UI thread and the poller, stops polling once the window goes away.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using weldeRel.Classes.Util;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls.EULA
{
    /// <summary>
    /// Interaction logic for SubscriptionEULA.xaml
    /// </summary>
    public partial class SubscriptionEULA : Window
    {
        private string eulaURL = "";
        private bool computerHasInternet;
        private int requestID;
        /// <summary>
        /// Volatile so that the polling thread sees the flag set by the Closed handler on the UI
        /// thread without stale caching.
        /// </summary>
        private volatile bool isClosed;


        public SubscriptionEULA(bool hasInternet, string url, int requestId)
        {
            this.InitializeComponent();
            this.computerHasInternet = hasInternet;
            this.eulaURL = url;
            this.requestID = requestId;

            if (this.computerHasInternet)
            {
                this.hasInternetEULAPanel.Visibility = Visibility.Visible;
                // The URL must be absolute, or the Uri constructor throws before the window is
                // shown.
                this.currentEULADisplay.Navigate(new Uri(this.eulaURL));
                this.noInternetEULAPanel.Visibility = Visibility.Collapsed;
                // The fixed size applies only to the embedded-browser layout; the offline layout
                // keeps its XAML size, which the centring below uses.
                this.Height = 800;
                this.Width = 600;
                // The polling thread is not a background thread, so it keeps the process alive
                // until the server reports a decision or the window is closed.
                this.Closed += (s, e) => { this.isClosed = true; };
                Thread newThread = new Thread(GetIfAcceptOrNot);
                newThread.Start();
            }
            else
            {
                this.noInternetEULAPanel.Visibility = Visibility.Visible;
                this.eulaLink.NavigateUri = new Uri(this.eulaURL);
                this.eulaLinkTxt.Text = this.eulaURL;

                this.hasInternetEULAPanel.Visibility = Visibility.Hidden;
            }

           

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            // Centres the window in the work area, e.g. a 1920-wide work area at Left 0 with Width
            // 600 gives (1920 - 600) / 2 + 0 = 660.
            this.Left = (System.Windows.SystemParameters.WorkArea.Width - this.Width) / 2 +
                        System.Windows.SystemParameters.WorkArea.Left;
            this.Top = (System.Windows.SystemParameters.WorkArea.Height - this.Height) / 2 +
                       System.Windows.SystemParameters.WorkArea.Top;

        }

        private void GetIfAcceptOrNot()
        {
            // Each pass creates a fresh helper and issues one status request, so a pending request
            // costs one call per iteration.
            while(!this.isClosed)
            {
                EulaHelper eulaHelper = new EulaHelper();
                EulaRequestStatus status = eulaHelper.GetEulaStatus(this.requestID);
                // The decision is applied on the UI thread, and `isClosed` is checked again there
                // because the user may close the window between the poll and the dispatch.
                if (status.Accepted)
                {
                    
                    //Accepted
                    Dispatcher.Invoke(new Action(() => { if (!this.isClosed) AcceptEULA();}));
                    break;
                }
                else if (status.Declined)
                {
                    //rejected
                    Dispatcher.Invoke(new Action(() => { if (!this.isClosed) DeclineEULA(); }));
                    break;
                    
                }
                // Neither accepted nor declined means still pending, so wait half a second and
                // poll again.
                Thread.Sleep(500);
                
            }
           
        }

        private void eulaLink_Click_1(object sender, RoutedEventArgs e)
        {
            // Opens the agreement URL with the system's default handler for that address.
            Process.Start(this.eulaURL);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            AcceptEULA();
        }

        private void AcceptEULA()
        {
            // Setting DialogResult is what hands the accept/decline outcome back to the caller of
            // ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.DeclineEULA();
        }

        private void DeclineEULA()
        {
            this.DialogResult = false;
            this.Close();
        }

        private void currentEULADisplay_LoadCompleted_1(object sender, NavigationEventArgs e)
        {
            // After every page load, runs script inside the embedded page to hide its scrollbars,
            // since the window itself has a fixed size.
            string FixText = "document.body.style.overflow ='hidden'";
            (sender as WebBrowser).InvokeScript("execScript", new[] {FixText, "JavaScript"});
        }
    }
}
