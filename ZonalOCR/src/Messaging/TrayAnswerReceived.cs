/*
 * Carries a WPF MessageBoxResult, given to the constructor and exposed as Result.
 */
using System.Windows;

namespace ZonalOCR.Messaging
{
    public class TrayAnswerReceived
    {
        public TrayAnswerReceived(MessageBoxResult result)
        {
            this.Result = result;
        }

        public MessageBoxResult Result { get; set; }
    }
}
