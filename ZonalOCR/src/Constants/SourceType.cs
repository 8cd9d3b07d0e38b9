/*
 * Where a file came from, with fixed values 3, 4 and 10.
 */
namespace ZonalOCR.Constants
{
    public enum SourceType
    {
        Peripherals = 3,
        User = 4,
        WatchedFolder = 10
    }
}
