/*
 * Carries a title and message for a tray notification; IsError defaults to false when the
 * constructor omits it.
 */
namespace ZonalOCR.Messaging
{
    public class TrayNotification
    {
        public string Title { get; set; }
        public string Message { get; set; }

        public bool IsError { get; set; }

        public TrayNotification(string title, string message, bool isError = false)
        {
            this.Title = title;
            this.Message = message;
            this.IsError = isError;
        }
    }
}
