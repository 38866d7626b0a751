using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LiveView.MechanicalPtz
{
    /// <summary>
    /// Moves a camera's PTZ head: continuous pan, tilt and zoom (speeds -100..100, 0 stops) and its presets.
    /// </summary>
    internal interface IPtzService
    {
        Task ContinuousPanTiltMoveAsync(PtzDevice device, int panSpeed, int tiltSpeed, CancellationToken ct);

        Task ContinuousZoomAsync(PtzDevice device, int zoomSpeed, CancellationToken ct);

        Task<IList<string>> GetPresetNamesAsync(PtzDevice device);

        Task GotoPresetAsync(PtzDevice device, string presetName);
    }
}
