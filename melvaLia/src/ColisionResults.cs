/*
 * Ways to resolve a collision: merge, rename or cancel; Merge is the default value.
 */
namespace melvaLia.GUI
{
    public enum ColisionResults
    {
        Merge,
        Rename,
        Cancel
    }
}
