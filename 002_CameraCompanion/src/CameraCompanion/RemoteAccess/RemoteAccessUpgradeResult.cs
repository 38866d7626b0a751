/*
 * Upgrade outcomes; Ok is first, so it is the zero default.
 */
namespace CameraCompanion.RemoteAccess
{
    public enum RemoteAccessUpgradeResult
    {
        Ok,
        ClientUpgradeNeeded,
        AcapIncompatibleAndRemote
    }
}
