/*
 * Whether the desktop server is picked from a list or entered by hand.
 */
namespace ZonalOCR.Constants
{
    public enum DesktopServersType
    {
        ServerFromList,
        ManualServer
    }
}
