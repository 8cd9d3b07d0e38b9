/*
 * Carries a requested main window mode and, optionally, a view type to go with it.
 */
using ZonalOCR.Constants;

namespace ZonalOCR.Messaging
{
    public class ChangeMainWindowMode
    {
        #region Constructors

        public ChangeMainWindowMode(MainWindowMode mode, MainWindowViewType viewType)
        {
            ViewType = viewType;
            this.Mode = mode;
        }

        public ChangeMainWindowMode(MainWindowMode mode)
        {
            // This constructor leaves ViewType null, so a receiver can tell that no view type was
            // given.
            this.Mode = mode;
        }

        #endregion

        #region Properties

        public MainWindowViewType? ViewType { get; set; }

        public MainWindowMode Mode { get; set; }
        #endregion
    }
}
