/*
 * Runs setup for a group of cameras that are passed together as sharing a serial. It uses one
 * password and one firmware Product, and reports each InstallationStatus per camera through the
 * callback. All CameraResult items come back in one enumeration.
 */
namespace CameraCompanion.SetupWizard.InstallCameras
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Web.Firmware;

    public interface IInstallSequence
    {
        Task<IEnumerable<CameraResult>> SetupSequenceAsync(
            IEnumerable<InstallCamera> camerasSameSerial,
            string password,
            Product productFirmware,
            Action<InstallationStatus, InstallCamera> reportStatus,
            CancellationToken cancelFirmwareInstallationToken);
    }
}
