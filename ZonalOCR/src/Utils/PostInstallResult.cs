/*
 * Enumerates six post-install outcomes, implicitly numbered 0 to 5, with Success last.
 */
namespace ZonalOCR.Utils
{
    public enum PostInstallResult
    {
        NoNeedToUpdate,
        RestartedAsAdmin,
        ErrorUpdateDb,
        ErrorUpdateRegistry,
        ErrorReinstallPrinter,
        Success

    }
}
