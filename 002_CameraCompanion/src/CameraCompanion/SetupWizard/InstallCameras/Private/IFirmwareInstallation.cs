/*
 * Declares two firmware steps. DownloadFirmwaresAsync fetches firmware for a set of cameras from a
 * list of products. InstallFirmwareAsync installs one product's firmware on one camera. Both
 * report InstallationStatus per camera through the callback and take a cancellation token.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Web.Firmware;

    internal interface IFirmwareInstallation
    {
        Task InstallFirmwareAsync(
            InstallCamera camera,
            Product productFirmware,
            Action<InstallationStatus, InstallCamera> installationStatus,
            CancellationToken ct);

        Task DownloadFirmwaresAsync(
            IEnumerable<InstallCamera> cameras, 
            IEnumerable<Product> productFirmwareList, 
            Action<InstallationStatus, InstallCamera> reportStatus,
            CancellationToken ct);
    }
}
