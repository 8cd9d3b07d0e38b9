/*
 * Two states a control can be in: viewing or editing.
 */
namespace ZonalOCR.Constants
{
    public enum ControlMode
    {
        ViewMode,
        EditMode
    }
}
