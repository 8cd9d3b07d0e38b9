/*
 * Turns a file's state change into a tray notification sent through the MVVM Light messenger. The
 * hint text comes from the same converter the UI uses, and the notification is marked as an error
 * when the state is in a fixed list of failure states. Converting the text and sending the message
 * happen on the UI thread.
 */
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.Constants;
using ZonalOCR.Converters;
using ZonalOCR.Messaging;
using ZonalOCR.Models;
using ZonalOCR.Properties;

namespace ZonalOCR.Helpers
{
    public class TrayNotificationHelper
    {
        public static void ShowTrayNotificationOnFileStateChanged(FileView file)
        {
            List<FileState> errorStates = new List<FileState>
            {
                FileState.AutomatedRoutingFailed,
                FileState.AutomatedRoutingNotConfigured,
                FileState.SybeLixClientIsNotInstalled,
                FileState.FileCantBeProcessed,
                FileState.NotIdentified,
                FileState.PartialMatch,
                FileState.NotRecognized,
                FileState.NotSaved,
                FileState.FileHasNoPages
            };

            // The error flag is taken now, but the state is read again inside the dispatched call.
            // If the state changes in between, the two can disagree.
            var isError = errorStates.Contains(file.FileState);

            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var stateStr = (string)new FileStateToHintConverter().Convert(file.FileState, typeof(string), null, null);
                // States with no hint text produce no notification.
                if (string.IsNullOrEmpty(stateStr))
                {
                    return;
                }

                var text = string.Format(@"File ""{0}"": {1}", file.Name, stateStr);

                Messenger.Default.Send(new TrayNotification(Resources.TrayNotification_Title, text, isError));
            });
        }
    }
}
