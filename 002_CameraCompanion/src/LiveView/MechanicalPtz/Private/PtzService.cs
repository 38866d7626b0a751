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
    }
}
