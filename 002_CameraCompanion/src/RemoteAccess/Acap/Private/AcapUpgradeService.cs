/*
 * Decides whether one camera's Remote Access ACAP needs an upgrade and carries it out. The status
 * service chooses the path. For a running or waiting ACAP, the version reported through the remote
 * access service is compared with the bundled version from the camera's characteristics, and only
 * an older major version, or the same major with an older minor, leads to an upload. A camera
 * reached remotely gets the remote upload followed by a connectivity test; a local camera gets
 * upload-and-start. Results and cancellation are logged and returned as an AcapUpgradeStatus.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Web;
using CameraCompanion.Cameras;
using CameraCompanion.RemoteAccess.Certificates;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    /// <summary>
    /// Upgrades the Remote Access ACAP of one camera to the version bundled with the program: when the ACAP is running
    /// on the camera (a stopped one is upgraded when remote access is turned on again) and the version it reports is
    /// older than the bundled one, the bundled package for the camera is uploaded and started.
    /// </summary>
    internal class AcapUpgradeService : IAcapUpgradeService
    {
        private readonly IAcapStatusService acapStatusService;
        private readonly IAcapVersionService acapVersionService;
        private readonly IAcapCharacteristicsLookup acapCharacteristicsLookup;
        private readonly IAcapUploadRemoveService acapUploadRemoveService;
        private readonly IAcapConnectionService acapConnectionService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;

        public AcapUpgradeService(
            IAcapStatusService acapStatusService,
            IAcapVersionService acapVersionService,
            IAcapCharacteristicsLookup acapCharacteristicsLookup,
            IAcapUploadRemoveService acapUploadRemoveService,
            IAcapConnectionService acapConnectionService,
            IRemoteAccessInformationService remoteAccessInformationService)
        {
            this.acapStatusService = acapStatusService;
            this.acapVersionService = acapVersionService;
            this.acapCharacteristicsLookup = acapCharacteristicsLookup;
            this.acapUploadRemoveService = acapUploadRemoveService;
            this.acapConnectionService = acapConnectionService;
            this.remoteAccessInformationService = remoteAccessInformationService;
        }

        public Task<AcapUpgradeStatus> UpgradeAcapAsync(Camera camera, CertificateData certificateData, CancellationToken ct)
        {
            // The arguments are checked before the task starts, so a null argument throws at the
            // call itself.
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(certificateData, nameof(certificateData));

            return Log.Context(async () =>
            {
                try
                {
                    var upgradeStatus = await UpgradeAsync(camera, certificateData, ct);
                    Log.Info("Remote Access ACAP upgrade of {0}: {1}", camera, upgradeStatus);
                    return upgradeStatus;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation at any step becomes the Canceled status instead of a faulted
                    // task; other exceptions propagate.
                    Log.Info("Remote Access ACAP upgrade of {0} canceled", camera);
                    return AcapUpgradeStatus.Canceled;
                }
            });
        }

        private async Task<AcapUpgradeStatus> UpgradeAsync(Camera camera, CertificateData certificateData, CancellationToken ct)
        {
            var status = await acapStatusService.GetStatusAsync(camera, ct);
            switch (status)
            {
                // An ACAP that is missing or stopped is left alone.
                case AcapStatus.NotInstalled:
                case AcapStatus.Stopped:
                    Log.Info("Remote Access ACAP not running on {0}: {1}", camera, status);
                    return AcapUpgradeStatus.NoNeedToUpgrade;
                case AcapStatus.NotSupported:
                    // The program has no package for the camera: an ACAP that reports from it cannot be upgraded.
                    var reportedVersion = await GetInstalledVersionAsync(camera, certificateData, ct);
                    // With no reported version, no ACAP is known to be running, so nothing needs
                    // upgrading; any reported version means an ACAP is running on a camera the
                    // program has no package for.
                    if (reportedVersion == null)
                    {
                        return AcapUpgradeStatus.NoNeedToUpgrade;
                    }

                    return IncompatibleCamera(camera);
                case AcapStatus.Running:
                case AcapStatus.WaitingToBeConfigured:
                    break;
                // Any other status, such as one that couldn't be read, gives unknown
                // compatibility.
                default:
                    Log.Warn("Could not read the Remote Access ACAP status of {0}: {1}", camera, status);
                    return AcapUpgradeStatus.UnknownAcapCompatibility;
            }

            var installedVersion = await GetInstalledVersionAsync(camera, certificateData, ct);
            // Without a reported version there is nothing to compare, so compatibility is reported
            // as unknown and nothing is uploaded.
            if (installedVersion == null)
            {
                return AcapUpgradeStatus.UnknownAcapCompatibility;
            }

            AcapCharacteristics characteristics;
            try
            {
                characteristics = await acapCharacteristicsLookup.GetAcapCharacteristicsAsync(camera, ct);
            }
            catch (VapixException e)
            {
                Log.Warn("Error getting parameters for the acap characteristics {0}. {1}", camera, e);
                return AcapUpgradeStatus.UnknownAcapCompatibility;
            }

            // An architecture without a bundled package is reported as incompatible.
            if (!characteristics.SupportsRemoteAccessAcap)
            {
                return IncompatibleCamera(camera);
            }

            var bundledVersion = characteristics.BundledRemoteAccessApplicationVersion;
            // Only the major and minor versions are compared. With 2.5 bundled, installed 3.0
            // means the program must be upgraded itself, installed 2.5.9 needs nothing, and
            // installed 2.3 is upgraded.
            if (installedVersion.Major > bundledVersion.Major)
            {
                Log.Warn("Remote Access ACAP {0} on {1} is newer than the bundled {2}", installedVersion, camera, bundledVersion);
                return AcapUpgradeStatus.ClientUpgradeNeeded;
            }

            if (installedVersion.Major == bundledVersion.Major && installedVersion.Minor >= bundledVersion.Minor)
            {
                return AcapUpgradeStatus.NoNeedToUpgrade;
            }

            Log.Info("Upgrading Remote Access ACAP {0} on {1} to {2}", installedVersion, camera, bundledVersion);
            return await UploadAsync(camera, characteristics, ct);
        }

        private async Task<AcapUpgradeStatus> UploadAsync(Camera camera, AcapCharacteristics characteristics, CancellationToken ct)
        {
            var device = camera.ToVapixDevice();
            // A remote camera is reached through the ACAP being replaced, so it takes a different
            // upload path from a local one.
            if (remoteAccessInformationService.IsRemote(camera))
            {
                // The camera is reached through its Remote Access ACAP, which the upload restarts: wait until it answers again.
                await acapUploadRemoveService.UploadRemotelyAsync(device, characteristics, ct);
                var connected = await acapConnectionService.TestConnectivityAsync(camera, ct);
                // If the camera doesn't answer again after the upload, the upgrade counts as
                // failed.
                return connected ? AcapUpgradeStatus.UpgradedSuccessfully : AcapUpgradeStatus.FailedToUpgradeCompatibleCamera;
            }

            var status = await acapUploadRemoveService.UploadStartAsync(device, characteristics, ct);
            switch (status)
            {
                case AcapStatus.Started:
                case AcapStatus.Running:
                    return AcapUpgradeStatus.UpgradedSuccessfully;
                // Any status other than Started or Running after the upload counts as a failed
                // upgrade.
                default:
                    Log.Warn("Failed to upgrade the Remote Access ACAP on {0}: {1}", camera, status);
                    return AcapUpgradeStatus.FailedToUpgradeCompatibleCamera;
            }
        }

        /// <summary>
        /// The version that the camera's Remote Access ACAP reports to the maker's remote access service; null when it
        /// has not reported one (not connected yet) or the site holds no application certificate to ask with.
        /// </summary>
        private async Task<Version> GetInstalledVersionAsync(Camera camera, CertificateData certificateData, CancellationToken ct)
        {
            try
            {
                return await acapVersionService.GetVersionAsync(camera, certificateData, ct);
            }
            catch (TelvonexWebException e)
            {
                Log.Info("Remote Access ACAP version could not be fetched for: {0}. {1}", camera, e.Message);
            }
            catch (CertificateException e)
            {
                Log.Warn("Remote Access ACAP version could not be fetched for: {0}, {1}", camera, e);
            }

            // Web and certificate errors are logged and become null, which the callers read as no
            // reported version.
            return null;
        }

        private AcapUpgradeStatus IncompatibleCamera(Camera camera)
        {
            Log.Warn("The bundled Remote Access ACAP does not fit {0}", camera);
            // Remote and local cameras get separate incompatibility statuses.
            return remoteAccessInformationService.IsRemote(camera)
                ? AcapUpgradeStatus.FailedToUpgradeIncompatibleRemoteCamera
                : AcapUpgradeStatus.FailedToUpgradeIncompatibleLocalCamera;
        }
    }
}
