/*
 * Shows a Notification window over the given window's top-left corner, sized to that window's
 * width.
 */
using ZonalOCR.Views.UserControls;

namespace ZonalOCR.Helpers
{
    using System.Windows;

    internal static class NotificationHelper
    {
        public static void ShowTopNotificationMessage(string message, Window window)
        {
            var notification = new Notification(message)
            {
                Left = window.Left,
                Top = window.Top,
                Width = window.Width
            };

            notification.Show();
        }
    }
}
