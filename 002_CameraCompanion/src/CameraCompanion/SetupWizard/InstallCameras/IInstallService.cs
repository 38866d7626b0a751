/*
 * Installs a batch of cameras with a shared password and a list of firmware products, reporting
 * InstallationStatus per camera through the callback. The token is named for skipping downloads.
 * The whole outcome comes back as one InstallResult.
 */
namespace CameraCompanion.SetupWizard.InstallCameras
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Web.Firmware;

    public interface IInstallService
    {
        Task<InstallResult> InstallCamerasAsync(
            IEnumerable<InstallCamera> cameras,
            string password,
            IEnumerable<Product> productFirmwareList,
            Action<InstallationStatus, InstallCamera> reportStatus,
            CancellationToken skipDownloadToken);
    }
}
