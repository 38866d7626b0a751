/*
 * Decides, once per application major.minor version, whether the ACAPs on a site's cameras need
 * upgrading, and records when they do not. UpgradeRemoteAccessAcapAsync runs on the thread pool.
 * It returns Ok at once if no token credentials exist, or if the stored setting already holds the
 * running assembly's major.minor version. Otherwise it removes duplicate cameras by serial number,
 * fetches the stored certificate data once and starts one ACAP upgrade per device in parallel. It
 * then folds the per-device statuses into one result and writes the version to the setting only
 * when every status counts as done.
 */
namespace CameraCompanion.RemoteAccess.Private
{
    using CameraCompanion.RemoteAccess.Acap;
    using CameraCompanion.RemoteAccess.Certificates;
    using CameraCompanion.SignIn.OAuth;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Web;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Class for handling remote access upgrade.
    /// </summary>
    internal class RemoteAccessUpgradeService : IRemoteAccessUpgradeService
    {
        private readonly IAcapUpgradeService acapUpgradeService;
        private readonly IRemoteAccessSetting remoteAccessSetting;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ICertificateDataService certificateDataService;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteAccessUpgradeService"/> class.
        /// </summary>
        /// <param name="acapUpgradeService">The ACAP upgrade service.</param>
        /// <param name="remoteAccessSetting">The remote access setting.</param>
        /// <param name="tokenCredentialsService">The token credentials service.</param>
        /// <param name="certificateDataService">The certificate data service.</param>
        public RemoteAccessUpgradeService(IAcapUpgradeService acapUpgradeService, IRemoteAccessSetting remoteAccessSetting, ITokenCredentialsService tokenCredentialsService, ICertificateDataService certificateDataService)
        {
            this.acapUpgradeService = acapUpgradeService;
            this.remoteAccessSetting = remoteAccessSetting;
            this.tokenCredentialsService = tokenCredentialsService;
            this.certificateDataService = certificateDataService;
        }

        /// <summary>
        /// Upgrades remote access acaps.
        /// </summary>
        /// <param name="cameras">The cameras to upgrade.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>An async task.</returns>
        public async Task<RemoteAccessUpgradeResult> UpgradeRemoteAccessAcapAsync(IEnumerable<Cameras.Camera> cameras, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameras);

            // The token is passed to Task.Run as well as to the inner calls. Task.Run only uses it
            // to avoid starting work that is already cancelled.
            return await Task.Run(
                async () =>
                {
                    Log.Info("Check if ACAPs should be upgraded for this site");
                    if (!tokenCredentialsService.HasCredentials)
                    {
                        Log.Info("Site is not synced with SolmeBex");
                        return RemoteAccessUpgradeResult.Ok;
                    }

                    // Because only major.minor is stored, a build that differs only in build or
                    // revision number is treated as already upgraded and triggers no new round.
                    if (IsSiteRemoteAccessUpgraded())
                    {
                        Log.Info("Site is already upgraded");
                        return RemoteAccessUpgradeResult.Ok;
                    }

                    var upgradeStatus = await this.UpgradeRemoteAccessAsync(cameras, ct);
                    // ClientUpgradeNeeded is checked before the incompatible-remote case, so when
                    // both statuses appear the caller gets ClientUpgradeNeeded. Neither case marks
                    // the site as upgraded.
                    if (upgradeStatus.Any(x => x == AcapUpgradeStatus.ClientUpgradeNeeded))
                    {
                        Log.Warn("Client upgrade needed");
                        return RemoteAccessUpgradeResult.ClientUpgradeNeeded;
                    }

                    if (upgradeStatus.Any(x => x == AcapUpgradeStatus.FailedToUpgradeIncompatibleRemoteCamera))
                    {
                        Log.Warn("ACAPs cannot be upgraded for at least one camera and the camera is remote");
                        return RemoteAccessUpgradeResult.AcapIncompatibleAndRemote;
                    }

                    // The Length check is required because All returns true on an empty array. An
                    // empty array comes back when there are no cameras or the certificate fetch
                    // failed, and that must not mark the site upgraded. UnknownAcapCompatibility
                    // counts as done. Any other status leaves the setting unchanged, so the next
                    // call tries again, yet the result is still Ok.
                    if (upgradeStatus.Length > 0 &&
                        upgradeStatus.All(x => x == AcapUpgradeStatus.UpgradedSuccessfully ||
                                               x == AcapUpgradeStatus.NoNeedToUpgrade ||
                                               x == AcapUpgradeStatus.UnknownAcapCompatibility))
                    {
                        Log.Info("ACAPs are up to date");
                        this.SetRemoteAccessUpgradedForSite();
                    }
                    else
                    {
                        Log.Warn("It was not possible to upgrade all ACAPs");
                    }

                    return RemoteAccessUpgradeResult.Ok;
                },
                ct);
        }

        /// <summary>
        /// Returns one status per distinct device, in the order the devices were enumerated. If the
        /// certificate fetch throws one of the two caught exception types, no tasks are added and
        /// the method returns an empty array.
        /// </summary>
        private async Task<AcapUpgradeStatus[]> UpgradeRemoteAccessAsync(IEnumerable<Cameras.Camera> cameras, CancellationToken ct)
        {
            var distinctDevices = GetDistinctDevices(cameras);
            List<Task<AcapUpgradeStatus>> upgradeTasks = new List<Task<AcapUpgradeStatus>>();
            try
            {
                var certificateData = await this.certificateDataService.GetStoredCertificatesAsync(ct);
                foreach (var camera in distinctDevices)
                {
                    upgradeTasks.Add(this.acapUpgradeService.UpgradeAcapAsync(camera, certificateData, ct));
                }
            }
            catch (TelvonexWebException e)
            {
                Log.Warn("Failed to get certificate data. {0}", e);
            }
            catch (CertificateException e)
            {
                Log.Warn("Failed to get certificate data. {0}", e);
            }

            // If any upgrade task faults, awaiting WhenAll rethrows that exception out of this
            // method and no statuses are returned.
            return await Task.WhenAll(upgradeTasks);
        }

        private static IEnumerable<Cameras.Camera> GetDistinctDevices(IEnumerable<Cameras.Camera> cameras)
        {
            // Keeps one entry per serial number, so a device listed more than once is upgraded
            // only once.
            return cameras.Distinct((camera, camera1) => camera.SerialNumber == camera1.SerialNumber);
        }

        private bool IsSiteRemoteAccessUpgraded()
        {
            var currentAccVersion = GetAccVersion();
            var accSettings = this.remoteAccessSetting.Value;
            if (accSettings != null)
            {
                // Version equality compares all components. A null stored version never matches,
                // so the site counts as not upgraded.
                return currentAccVersion == accSettings.LatestAccVersionRemoteAccessUpgraded;
            }

            // A missing setting means the site has never been marked upgraded.
            return false;
        }

        private void SetRemoteAccessUpgradedForSite()
        {
            // Replaces the whole setting object rather than changing one field, and assigns it
            // before WriteSetting is called.
            this.remoteAccessSetting.Value = new RemoteAccessSettingsSerializable
            {
                LatestAccVersionRemoteAccessUpgraded = GetAccVersion()
            };
            this.remoteAccessSetting.WriteSetting();
        }

        private static Version GetAccVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // Drops build and revision, so 4.7.1200.3 becomes 4.7. This is the value both stored
            // and compared.
            return new Version(version.Major, version.Minor);
        }
    }
}
