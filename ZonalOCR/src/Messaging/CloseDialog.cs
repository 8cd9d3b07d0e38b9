/*
 * Carries a WPF Window instance, kept in Dialog, for a request to close it.
 */
using System.Windows;

namespace ZonalOCR.Messaging
{
    public class CloseDialog
    {
        public CloseDialog(Window dialog)
        {
            this.Dialog = dialog;
        }

        public Window Dialog { get; set; }
    }
}
