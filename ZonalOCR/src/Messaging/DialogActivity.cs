/*
 * Carries a dialog name, whether the dialog is opened, and which veil control type applies.
 */
using ZonalOCR.Constants;

namespace ZonalOCR.Messaging
{
    public class DialogActivity
    {
        public DialogActivity()
        {
        }

        public DialogActivity(string dialogName, bool isOpened)
        {
            this.DialogName = dialogName;
            this.IsOpened = isOpened;
            // The two-argument form defaults VeilControl to MainWindow; the three-argument form
            // chains here and then overrides it.
            this.VeilControl = VeilControlType.MainWindow;
        }

        public DialogActivity(string dialogName, bool isOpened, VeilControlType veilControl)
            : this(dialogName, isOpened)
        {
            this.VeilControl = veilControl;
        }

        public string DialogName { get; set; }
        public bool IsOpened { get; set; }
        public VeilControlType VeilControl { get; set; }
    }
}
