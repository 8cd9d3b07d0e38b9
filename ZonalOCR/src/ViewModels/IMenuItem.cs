/*
 * Declares read-write string properties for an icon, a caption and a selected-state icon.
 */
namespace ZonalOCR.ViewModels
{
    public interface IMenuItem
    {
        string Icon { get; set; }

        string Caption { get; set; }

        string SelectedStateIcon { get; set; }
    }
}
