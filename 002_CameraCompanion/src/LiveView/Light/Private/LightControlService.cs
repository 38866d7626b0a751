namespace CameraCompanion.LiveView.Light.Private
{
    using System.Threading;
    using System.Threading.Tasks;
    using Cameras;
    using Devices.Parameters;

    /// <summary>
    ///     A service to control the light.
    /// </summary>
    internal class LightControlService : ILightControlService
    {
        /// <summary>
        /// Requests for turning the light on or off and reading its state go through this client;
        /// only the light-exists check goes through the parameters cache.
        /// </summary>
        private readonly Telvonex.Vapix.LightControl.ILightControlClient lightControlClient;
        private readonly IDeviceParametersCache parametersCache;

        public LightControlService(
            Telvonex.Vapix.LightControl.ILightControlClient lightControlClient,
            IDeviceParametersCache parametersCache)
        {
            this.lightControlClient = lightControlClient;
            this.parametersCache = parametersCache;
        }

        /// <summary>
        ///     Turn a light on.
        /// </summary>
        /// <param name="camera">The camera to control the light level on.</param>
        /// <param name="lightLevel">The light level to set.</param>
        /// <param name="token">A cancellation token.</param>
        /// <returns>A task to set the light on. </returns>
        public Task TurnLightOnAsync(Camera camera, int lightLevel, CancellationToken token)
        {
            // The light level is passed through unchanged; its range is not checked here.
            return this.lightControlClient.TurnLightOnAsync(camera.ToVapixDevice(), lightLevel, token);
        }

        /// <summary>
        ///     Turn a light off.
        /// </summary>
        /// <param name="camera">The camera to control the light level on.</param>
        /// <param name="token">A cancellation token.</param>
        /// <returns>A task to set the light off. </returns>
        public Task TurnLightOffAsync(Camera camera, CancellationToken token)
        {
            return this.lightControlClient.TurnLightOffAsync(camera.ToVapixDevice(), token);
        }

        /// <summary>
        ///     A method to determine whether a camera has a light (true) or not (false).
        /// </summary>
        /// <param name="camera">The camera to check for a light.</param>
        /// <returns>A task that returns whether this camera has a light (true) or not (false).</returns>
        public async Task<bool> GetLightExistsAsync(Camera camera)
        {
            try
            {
                // The answer comes from cached device parameters, so this check makes no
                // light-control request of its own.
                CachedParameters result = await this.parametersCache.GetParametersAsync(camera.Id);
                return result.HasLightSupport;
            }
            catch (Telvonex.Vapix.VapixException)
            {
                // A device error counts as "no light", so callers hide the light control instead
                // of handling the exception.
                return false;
            }
            catch (CameraRemovedException)
            {
                // A camera removed while the lookup is pending also counts as "no light".
                return false;
            }
        }

        /// <summary>
        ///     Determines whether the camera light is on (true) or not (false).
        /// </summary>
        /// <param name="camera">The camera to get the status of.</param>
        /// <param name="token">A cancellation token.</param>
        /// <returns>A task to if the camera light is on (true) or not (false).</returns>
        public Task<bool> IsLightOnAsync(Camera camera, CancellationToken token)
        {
            return this.lightControlClient.GetIsLightOnAsync(camera.ToVapixDevice(), token);
        }
    }
}
