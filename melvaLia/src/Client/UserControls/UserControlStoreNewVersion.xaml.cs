/*
 * Asks whether to check a file in as a new version, or acts on a remembered answer, and then runs
 * the check-in on a background task. Loaded either waits for the Yes/No buttons or goes straight
 * to one of the two check-in paths, depending on the UserSettings flags. The new-version path
 * shows a progress bar fed by upload progress callbacks. Both paths report completion through
 * CloseOutAction: true for a new version, false for a plain check-in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.GUI;
using System.Threading.Tasks;
using System.Windows.Threading;
using weldeRel.Util;
using weldeRel.Settings;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlStoreNewVersion.xaml
    /// </summary>
    public partial class UserControlStoreNewVersion : UserControl , IClosableInPageControl
    {
        /// <summary>
        /// Must be assigned before Loaded fires, because both check-in paths call into it from a
        /// background task.
        /// </summary>
        public AldenoFileModel file { get; set; }

        public UserControlStoreNewVersion()
        {
            InitializeComponent();
        }

        

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The prompt flag wins: while it is set, the buttons decide, and the remembered
            // new-version choice is only consulted once the prompt is switched off.
            if (UserSettings.Instance.ShowCheckInFilePrompt)
            {
                // do not do anything... wait for user response
                return;
            }
            else if (UserSettings.Instance.CheckInFileAsNewVersion)
            {
                DoCheckInAsNewVersion();
                return;
            }
            else
            {
                DoCheckIn();
                return;
            }
        }

        void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // Remembering the answer clears the prompt flag, so the next load acts on the stored
            // choice without asking.
            if (cbxRememberAnswer.IsChecked.Value)
            {
                UserSettings.Instance.CheckInFileAsNewVersion = true;
                UserSettings.Instance.ShowCheckInFilePrompt = false;
            }

            DoCheckInAsNewVersion();
        }



        void btnNo_Click(object sender, RoutedEventArgs e)
        {
            if (cbxRememberAnswer.IsChecked.Value)
            {
                UserSettings.Instance.ShowCheckInFilePrompt = false;
                UserSettings.Instance.CheckInFileAsNewVersion = false;
            }

            DoCheckIn();
        }



        private void DoCheckInAsNewVersion()
        {
            // The dialog gives way to the wait panel; the catch below restores the dialog, so the
            // user can answer again after a failure.
            spnlPleaseWait.Visibility = Visibility.Visible;
            spnlDialog.Visibility = Visibility.Collapsed;

            Task.Factory.StartNew(() => {
                
                try
                {
                    file.CheckInFile_AsNewVersion(CheckInNewVersionProgress);
                }
                catch (Exception ex)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        spnlPleaseWait.Visibility = Visibility.Collapsed;
                        spnlDialog.Visibility = Visibility.Visible;
                        MessageBox.Show(ex.Message, Title);
                    }));
                    return;
                }
                // Reached only when the check-in succeeded; the refresh is sent to the dispatcher
                // because it targets the main window.
                CallClosing(true);

                this.Dispatcher.BeginInvoke(new Action( () => {
                    weldeRel.GUI.aldenoCommands.RefreshItem.Execute(null, Application.Current.MainWindow);
                }));
            });

        }

        private void DoCheckIn()
        {
            Task.Factory.StartNew(() => {
                file.CheckInFile();
            }).ContinueWith(t => {
                string msg = t.Exception.GetBaseException().Message;
                this.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(msg, Title)));
            }, TaskContinuationOptions.OnlyOnFaulted);

            // Closing is signalled at once with false, without waiting for the background check-in
            // to finish.
            CallClosing(false);
        }

        private void CheckInNewVersionProgress(object sender, ProgressStreamReportEventArgs args)
        {
            // StreamPosition over StreamLength scaled to the bar's 0..100 range, e.g. 512 of 2048
            // bytes gives 25; a zero length counts as complete.
            double val = args.StreamLength > 0 ? ((double)args.StreamPosition) / ((double)args.StreamLength) : 1.0;
            val *= 100.0;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbarCheckingIn.Value = val;
            }));
        }

        public event Action<bool> CloseOutAction;

        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        public Window CurentWindow { get; set; }

        /// <summary>
        /// Fixed caption used for the message boxes; the setter discards any value.
        /// </summary>
        public string Title
        {
            get { return "Check In"; }
            set { }
        }

    }
}
