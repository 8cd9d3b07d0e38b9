/*
 * Declares a view contract with a settable MainWindowMode, a CanCollapse query and Collapse.
 */
using ZonalOCR.Constants;

namespace ZonalOCR.Views
{
    public interface ICollapsibleView
    {
        MainWindowMode Mode { get; set; }

        bool CanCollapse();

        void Collapse();
    }
}
