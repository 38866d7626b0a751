/*
 * Outcomes of an ACAP upgrade attempt, which tell apart incompatible local and remote cameras,
 * failure on a compatible camera, unknown compatibility and cancellation.
 */
namespace CameraCompanion.RemoteAccess.Acap
{
    internal enum AcapUpgradeStatus
    {
        NoNeedToUpgrade,
        UpgradedSuccessfully,
        ClientUpgradeNeeded,
        FailedToUpgradeIncompatibleLocalCamera,
        FailedToUpgradeIncompatibleRemoteCamera,
        FailedToUpgradeCompatibleCamera,
        UnknownAcapCompatibility,
        Canceled
    }
}
