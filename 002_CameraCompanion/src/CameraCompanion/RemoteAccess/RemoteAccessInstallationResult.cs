/*
 * Installation outcomes; Unknown is first, so it is the zero default.
 */
namespace CameraCompanion.RemoteAccess
{
    public enum RemoteAccessInstallationResult
    {
        Unknown,
        Successfully,
        NotSupported,
        AlreadyInstalled,
        OnetimeSetupNotReady,
        Failed
    }
}
