/*
 * Kinds of host a veil control belongs to: main window, dialog or image editor.
 */
namespace ZonalOCR.Constants
{
    public enum VeilControlType
    {
        MainWindow,
        Dialog,
        ImageEditor
    }
}
