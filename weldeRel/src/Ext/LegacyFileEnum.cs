/*
 * Three legacy file kinds with implicit values 0, 1 and 2; the first is the default.
 */
namespace weldeRel.Ext
{
    public enum LegacyFileEnum
    {
        FoxitDLL1,
        FoxitDLL2,
        FoxitHotfix
    }
}
