/*
 * Reads a camera's record configurations asynchronously, and writes one or several configurations
 * back. Only the read takes a cancellation token; the single write also takes whether storage was
 * updated.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.ActionRules
{
    public interface IRecordConfigurationService
    {
        Task<IEnumerable<CameraRecordConfiguration>> GetCameraRecordConfigurationAsync(VapixCamera camera,
            CancellationToken ct);

        Task SetCameraRecordConfigurationAsync(VapixCamera camera,
            CameraRecordConfiguration cameraRecordConfiguration, bool isStorageUpdated);

        Task SetCameraRecordConfigurationsAsync(VapixCamera camera,
            IEnumerable<CameraRecordConfiguration> cameraRecordConfigurations);
    }
}
