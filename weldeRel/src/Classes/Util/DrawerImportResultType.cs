/*
 * Four outcomes a drawer import can report, with Imported as 0.
 */
namespace weldeRel.Classes.Util {
    public enum DrawerImportResultType { Imported, Updated, Skipped, Error }
}
