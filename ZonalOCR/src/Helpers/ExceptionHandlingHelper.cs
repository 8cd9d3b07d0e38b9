/*
 * Logs exceptions and shows them in an error message box. The box is marshalled to the UI thread,
 * so these methods can be called from background work. LogAndShow logs first and then shows the
 * message.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using ZonalOcrLogger;

namespace ZonalOCR.Helpers
{
    public class ExceptionHandlingHelper
    {
        public static void ShowError(Exception ex, bool showTrace = true)
        {
            string message = ex.Message;
            string innerExceptionMessage = string.Empty;
            if (ex.InnerException != null)
            {
                innerExceptionMessage = ex.InnerException.Message;
            }
            if (showTrace)
            {
                // With showTrace the text adds the inner exception's message, which is empty when
                // there is none, and the stack trace; without it only ex.Message is shown.
                message = string.Format("{0} \r\n InnerException: {1} \r\n Stack Trace: {2}", ex.Message, innerExceptionMessage, ex.StackTrace);
            }

            // CheckBeginInvokeOnUI runs inline on the UI thread and queues the call otherwise, so
            // ShowError can return before the box appears.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                MessageBox.Show(message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            });
        }

        public static void LogException(Exception ex)
        {
            Logger.Error(ex);
        }

        public static void LogAndShow(Exception ex, bool showTrace = true)
        {
            LogException(ex);
            ShowError(ex, showTrace);
        }
    }
}
