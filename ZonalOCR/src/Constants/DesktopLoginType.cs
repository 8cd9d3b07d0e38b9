/*
 * Picks the kind of credentials a desktop sign-in uses, Windows being one of them.
 */
namespace ZonalOCR.Constants
{
    public enum DesktopLoginType
    {
        Aldeno,
        Windows
    }
}
