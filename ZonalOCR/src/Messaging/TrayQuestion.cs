/*
 * Carries the message text of a tray question.
 */
namespace ZonalOCR.Messaging
{
    public class TrayQuestion
    {
        public TrayQuestion(string message)
        {
            this.Message = message;
        }

        public string Message { get; set; }
    }
}
