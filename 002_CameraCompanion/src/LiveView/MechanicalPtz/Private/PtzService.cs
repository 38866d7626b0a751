/*
 * Forwards each PTZ request to the PTZ client after turning the device into its video source. Only
 * the two continuous moves pass the caller's cancellation token; the others use
 * CancellationToken.None and cannot be canceled from here. Center-on-point converts relative
 * coordinates to integers on a fixed grid.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Vapix.Ptz;

namespace CameraCompanion.LiveView.MechanicalPtz.Private
{
    /// <summary>
    /// Moves a camera's PTZ head through its PTZ control.
    /// </summary>
    internal class PtzService : IPtzService
    {
        /// <summary>
        /// Grid size for CenterOnPointAsync: the video is treated as PointScale by PointScale
        /// units.
        /// </summary>
        private const int PointScale = 10000;

        private readonly IPtzClient ptzClient;

        public PtzService(IPtzClient ptzClient)
        {
            this.ptzClient = ptzClient;
        }

        public Task ContinuousPanTiltMoveAsync(PtzDevice device, int panSpeed, int tiltSpeed, CancellationToken ct)
        {
            return this.ptzClient.ContinuousPanTiltMoveAsync(device.ToVapixVideoSource(), panSpeed, tiltSpeed, ct);
        }

        public Task ContinuousZoomAsync(PtzDevice device, int zoomSpeed, CancellationToken ct)
        {
            return this.ptzClient.ContinuousZoomMoveAsync(device.ToVapixVideoSource(), zoomSpeed, ct);
        }

        public Task<IList<string>> GetPresetNamesAsync(PtzDevice device)
        {
            return this.ptzClient.GetPresetNamesAsync(device.ToVapixVideoSource(), CancellationToken.None);
        }

        public Task GotoPresetAsync(PtzDevice device, string presetName)
        {
            return this.ptzClient.GotoPresetAsync(device.ToVapixVideoSource(), presetName, CancellationToken.None);
        }

        public Task MoveAsync(PtzDevice device, PtzDirection direction)
        {
            return this.ptzClient.MoveAsync(device.ToVapixVideoSource(), direction, CancellationToken.None);
        }

        public Task RelativeZoomAsync(PtzDevice device, int steps)
        {
            return this.ptzClient.RelativeZoomAsync(device.ToVapixVideoSource(), steps, CancellationToken.None);
        }

        public Task CenterOnPointAsync(PtzDevice device, double relativeX, double relativeY)
        {
            // Example: relativeX 0.25 and relativeY 0.5 become 2500 and 5000 on a 10000 by 10000
            // grid. Values outside 0..1 are not clamped and pass through scaled, and Math.Round
            // rounds an exact half to the even integer.
            return this.ptzClient.CenterOnPointAsync(
                device.ToVapixVideoSource(),
                (int)Math.Round(relativeX * PointScale),
                (int)Math.Round(relativeY * PointScale),
                PointScale,
                PointScale,
                CancellationToken.None);
        }
    }
}
