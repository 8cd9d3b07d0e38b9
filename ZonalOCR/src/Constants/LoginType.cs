/*
 * Whether sign-in goes to an online service or a desktop server.
 */
namespace ZonalOCR.Constants
{
    public enum LoginType
    {
        Online,
        Desktop
    }
}
