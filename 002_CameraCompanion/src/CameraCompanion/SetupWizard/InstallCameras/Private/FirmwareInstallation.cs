/*
 * Upgrades cameras to the highest firmware version listed for their model. DownloadFirmwaresAsync
 * must run first: for each product it reports Download for the matching cameras and fetches the
 * firmware with the signed-in credentials. InstallFirmwareAsync then compares one camera's version
 * and uploads the stored file. It reports Upload and Restarting, then polls the version parameter
 * until the new version appears or five minutes pass. Camera errors become CameraInstallException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Maintenance;
using Telvonex.Web;
using Telvonex.Web.Firmware;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.SignIn.OAuth;
using FirmwareParameters = Telvonex.Vapix.Parameters.Properties.Firmware;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Upgrades the cameras to the newest firmware the maker offers for their model: first every model's firmware is
    /// downloaded once (the user may skip the downloads), then each camera that runs older firmware gets the file, restarts,
    /// and is waited for until it answers with the new version.
    /// </summary>
    internal class FirmwareInstallation : IFirmwareInstallation
    {
        /// <summary>
        /// With these values, a restart is polled about sixty times.
        /// </summary>
        private static readonly TimeSpan RestartTimeout = TimeSpan.FromMinutes(5);
        private static readonly TimeSpan RestartPollInterval = TimeSpan.FromSeconds(5);

        private readonly IFirmwareDownloadManager downloadManager;
        private readonly IFirmwareUpgradeClient upgradeClient;
        private readonly IDeviceParamClient paramClient;
        private readonly ITokenCredentialsService tokenCredentialsService;

        public FirmwareInstallation(IFirmwareDownloadManager downloadManager, IFirmwareUpgradeClient upgradeClient,
            IDeviceParamClient paramClient, ITokenCredentialsService tokenCredentialsService)
        {
            this.downloadManager = downloadManager;
            this.upgradeClient = upgradeClient;
            this.paramClient = paramClient;
            this.tokenCredentialsService = tokenCredentialsService;
        }

        public async Task DownloadFirmwaresAsync(IEnumerable<InstallCamera> cameras, IEnumerable<Product> productFirmwareList,
            Action<InstallationStatus, InstallCamera> reportStatus, CancellationToken ct)
        {
            Parameter.RequiresNotNull(cameras, nameof(cameras));
            // A null list counts as empty, and products with no firmware entry are dropped.
            var products = (productFirmwareList ?? Enumerable.Empty<Product>()).Where(p => Latest(p) != null).ToList();
            if (!products.Any())
            {
                return;
            }

            // Without sign-in credentials, nothing is downloaded and no status is reported.
            if (!tokenCredentialsService.HasCredentials)
            {
                Log.Info("Not signed in, no firmware downloaded");
                return;
            }

            foreach (var product in products)
            {
                var latest = Latest(product);
                // Cameras are matched to a product by exact model name.
                foreach (var camera in cameras.Where(c => c.ModelName == product.Name))
                {
                    reportStatus(InstallationStatus.Download, camera);
                }

                try
                {
                    Log.Info("Downloading firmware {0} for {1}", latest.Version, product.Name);
                    await downloadManager.DownloadFirmwareAsync(tokenCredentialsService.GetCredentials(), latest, product.Name,
                        progress => Log.Debug("Firmware {0}: {1} of {2} bytes", product.Name, progress.BytesReceived, progress.TotalBytes), ct);
                    await downloadManager.RemoveFirmwareFilesAsync(product.Name, latest.Version);
                }
                catch (OperationCanceledException)
                {
                    Log.Info("Firmware download skipped");
                    return;
                }
                catch (TelvonexWebException e)
                {
                    Log.Warn("Could not download firmware {0} for {1}: {2}", latest.Version, product.Name, e.Message);
                }
            }
        }

        public async Task InstallFirmwareAsync(InstallCamera camera, Product productFirmware, Action<InstallationStatus, InstallCamera> installationStatus, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            var latest = Latest(productFirmware);
            // The token is checked only here; the upload below gets CancellationToken.None, so an
            // upload that has started runs to its end.
            if (latest == null || ct.IsCancellationRequested)
            {
                return;
            }

            var device = camera.ToVapixDevice();
            try
            {
                var current = await GetFirmwareVersionAsync(device);
                // An unreadable version gives null and the upgrade goes ahead; a camera at or
                // above the latest version is left alone.
                if (current != null && current >= latest.Version)
                {
                    Log.Info("Camera {0} already runs firmware {1}", camera, current);
                    return;
                }

                Log.Info("Upgrading camera {0} from firmware {1} to {2}", camera, current, latest.Version);
                installationStatus(InstallationStatus.Upload, camera);
                using (var firmware = downloadManager.GetFirmwareStream(latest, productFirmware.Name))
                {
                    await upgradeClient.UpgradeAsync(device, firmware, CancellationToken.None);
                }

                installationStatus(InstallationStatus.Restarting, camera);
                await WaitForFirmwareAsync(device, latest.Version);
                Log.Info("Camera {0} runs firmware {1}", camera, latest.Version);
            }
            catch (System.IO.IOException e)
            {
                Log.Warn("No firmware file for camera {0}: {1}", camera, e.Message);
            }
            catch (VapixException e)
            {
                Log.Warn("Firmware upgrade failed on camera {0}: {1}", camera, e.Message);
                throw new CameraInstallException("Failed to upgrade the firmware.", e);
            }
        }

        private async Task<FirmwareVersion> GetFirmwareVersionAsync(VapixDevice device)
        {
            var value = (await paramClient.GetParametersAsync(device, new[] { FirmwareParameters.Version }))[FirmwareParameters.Version];
            Version version;
            // The text must parse as a Version, or null is returned; the FirmwareVersion is built
            // from the raw text.
            return Version.TryParse(value, out version) ? new FirmwareVersion(value) : null;
        }

        private async Task WaitForFirmwareAsync(VapixDevice device, FirmwareVersion version)
        {
            // UtcNow is used for the deadline, so local time changes do not shorten or stretch the
            // wait.
            var deadline = DateTime.UtcNow + RestartTimeout;
            while (true)
            {
                try
                {
                    var current = await GetFirmwareVersionAsync(device);
                    // A null version during the restart keeps the loop polling until the deadline.
                    if (current != null && current >= version)
                    {
                        return;
                    }

                    if (DateTime.UtcNow > deadline)
                    {
                        // After the deadline, an older version fails the install with both
                        // versions in the message.
                        throw new CameraInstallException("The camera runs firmware " + current + " after the upgrade to " + version + ".");
                    }
                }
                catch (NoContactException)
                {
                    // Lost contact is expected while the camera restarts and is retried; it is
                    // rethrown only after the deadline.
                    if (DateTime.UtcNow > deadline)
                    {
                        throw;
                    }
                }

                // The delay follows the check, so the last poll can start up to five seconds past
                // the deadline.
                await Task.Delay(RestartPollInterval);
            }
        }

        private static FirmwareInfo Latest(Product product)
        {
            // The entry with the highest Version wins; a null product or list, or an empty list,
            // gives null.
            return product?.FirmwareList?.OrderByDescending(f => f.Version).FirstOrDefault();
        }
    }
}
