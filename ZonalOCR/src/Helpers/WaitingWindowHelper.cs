/*
 * Runs an action on a background task while a non-modal wait dialog is shown, then closes the
 * dialog and reports any failure on the UI thread. A DialogActivity message carrying the sender's
 * type name is sent with true before the work starts and with false when the dialog closes. An
 * exception from the action is caught inside the task and kept in a shared local, so the
 * continuation always runs. The continuation asks the UI thread to close the dialog, runs
 * postAction directly rather than through the dispatcher, and then asks the UI thread to log and
 * show any captured exception.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.Messaging;
using ZonalOCR.Views;

namespace ZonalOCR.Helpers
{
    public class WaitingWindowHelper
    {
        public static void ExecuteCommand(object sender, string waitingMsg, Action action, Action postAction, Window owner = null)
        {
            Exception exception = null;
            // The owner defaults to the application's first window, and the dialog is centered on
            // it.
            WaitDialog wait = new WaitDialog(waitingMsg)
            {
                Owner = owner ?? Application.Current.Windows[0], WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            Messenger.Default.Send(new DialogActivity(sender.GetType().Name, true));
            Task.Factory.StartNew(() =>
                                        {
                                            try
                                            {
                                                if (action != null)
                                                {
                                                    action();
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // Captured here rather than rethrown, so the
                                                // continuation can report it on the UI thread.
                                                exception = e;
                                            }
                                        }).ContinueWith((task) =>
                                                            {
                                                                // The task has already finished at this point, so it
                                                                // can be disposed before the UI work is queued.
                                                                task.Dispose();
                                                                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                                                                        {
                                                                                                            wait.Close();
                                                                                                            Messenger.Default.Send(new DialogActivity(sender.GetType().Name, false));
                                                                                                        });
                                                                // Runs after the close request is queued and before
                                                                // the error is shown, on the continuation's thread.
                                                                if (postAction != null)
                                                                    postAction();
                                                                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                                                                        {
                                                                                                            if (exception != null)
                                                                                                            {
                                                                                                                ExceptionHandlingHelper.LogAndShow(exception, true);
                                                                                                            }
                                                                                                        });
                                                            });
            // Show returns at once. The task is already running by then, and its continuation
            // closes the dialog through the dispatcher.
            wait.Show();
        }
    }
}
