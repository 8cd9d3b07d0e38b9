/*
 * Shows a Notification window owned by the first open application window. It is centered
 * horizontally on that owner and placed just below its caption bar and frame, with a fixed width.
 */
using System.Windows;
using ZonalOCR.Views.UserControls;

namespace ZonalOCR.Helpers
{
    public static class NoteHelper
    {
        public static void ShowNote(string note)
        {
            Notification notification = new Notification(note);
            notification.Owner = Application.Current.Windows[0];

            notification.Left = notification.Owner.Left + (notification.Owner.ActualWidth - notification.Width) / 2;
            // The offset adds the caption height to the frame border sizes, so the note clears the
            // owner's title bar.
            double captionHeight =SystemParameters.WindowCaptionHeight + SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.FixedFrameVerticalBorderWidth;

            notification.Top = notification.Owner.Top + captionHeight;
            notification.Width = NotificationWindowWidth;
            notification.Show();
        }

        /// <summary>
        /// The width in device-independent pixels that ShowNote gives to every note. It is a
        /// mutable static, so a change applies to later notes.
        /// </summary>
        public static int NotificationWindowWidth = 440;
    }
}
