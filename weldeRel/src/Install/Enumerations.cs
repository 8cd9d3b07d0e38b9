/*
 * Declares installer state codes and the Office applications and versions that install code works
 * with. The MsiInstallState values follow the Windows Installer INSTALLSTATE codes, so a result
 * from that API can be cast straight to this enum.
 */
namespace weldeRel.Install
{
    public enum MsiInstallState
    {
        msiInstallStateNotUsed = -7,
        msiInstallStateBadConfig = -6,
        msiInstallStateIncomplete = -5,
        msiInstallStateSourceAbsent = -4,
        msiInstallStateInvalidArg = -2,
        msiInstallStateUnknown = -1,
        msiInstallStateBroken = 0,
        msiInstallStateAdvertised = 1,
        /// <summary>
        /// msiInstallStateRemoved shares value 1 with Advertised, so the two cannot be told apart
        /// once stored.
        /// </summary>
        msiInstallStateRemoved = msiInstallStateAdvertised,
        msiInstallStateAbsent = 2,
        msiInstallStateLocal = 3,
        msiInstallStateSource = 4,
        msiInstallStateDefault = 5
    }

    public enum OfficeApplication
    {
        Word,
        Outlook,
        Excel,
        PowerPoint
    }

    /// <summary>
    /// Versions are numbered from 0 in release order, so a less-than comparison tests whether one
    /// version is older than another.
    /// </summary>
    public enum OfficeVersion
    {
        Office2000,
        Office2002,
        Office2003,
        Office2007,
        Office2010,
        Office2013,
        Office2016,
    }
}
