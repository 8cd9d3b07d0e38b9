/*
 * Enumerates four node kinds, implicitly numbered 0 to 3 in declared order.
 */
namespace ZonalOCR.Models
{
    public enum ExpandedNodeType
    {
        Cabinet,
        Drawer,
        Folder,
        All
    }
}
