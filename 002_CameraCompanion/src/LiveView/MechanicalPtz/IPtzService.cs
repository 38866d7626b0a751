using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix.Ptz;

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

        /// <summary>Moves one step (a part of the view) in the direction.</summary>
        Task MoveAsync(PtzDevice device, PtzDirection direction);

        /// <summary>Zooms by this many steps (negative: out).</summary>
        Task RelativeZoomAsync(PtzDevice device, int steps);

        /// <summary>Points the camera at a point of its video, given relative to the video's width and height (0..1).</summary>
        Task CenterOnPointAsync(PtzDevice device, double relativeX, double relativeY);
    }
}
