/*
 * Keeps the preset list in step with one camera. UpdatePtzCapabilities clears the state when the
 * camera changes and reads the camera's cached parameters. It fetches preset names only when PTZ
 * is supported, then publishes them. The command reads the same camera field once and sends that
 * camera to the chosen name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix;

namespace CameraCompanion.LiveView.MechanicalPtz.Private
{
    /// <summary>
    /// The presets of the camera shown; choosing one sends the camera's PTZ head there.
    /// </summary>
    internal class PtzPresetsControlViewModel : ViewModelBase, IPtzPresetsControlViewModel
    {
        private readonly IPtzService ptzService;
        private readonly IDeviceParametersCache parametersCache;
        private Camera camera;

        public PtzPresetsControlViewModel(IPtzService ptzService, IDeviceParametersCache parametersCache)
        {
            this.ptzService = ptzService;
            this.parametersCache = parametersCache;
            // Starts empty rather than null, so a bound list has something to show before the
            // first update.
            this.PresetNames = new string[0];
            // A parameter that is not a string arrives as null, and GotoPresetAsync ignores it.
            this.GotoPresetCommand = new RelayCommandAsync(presetName => this.GotoPresetAsync(presetName as string));
        }

        public bool HasPtzSupport
        {
            get { return this.Get<bool>(); }
            private set { this.Set(value); }
        }

        /// <summary>The names of the camera's presets.</summary>
        public IList<string> PresetNames
        {
            get { return this.Get<IList<string>>(); }
            private set { this.Set(value); }
        }

        /// <summary>Sends the camera to the preset named by the command's parameter.</summary>
        public RelayCommandAsync GotoPresetCommand { get; private set; }

        public async Task UpdatePtzCapabilities(Camera updatedCamera)
        {
            // Only a different camera clears the shown state; the same camera keeps its old
            // presets on view until the new ones arrive.
            if (updatedCamera != this.camera)
            {
                this.camera = updatedCamera;
                this.HasPtzSupport = false;
                this.PresetNames = new string[0];
            }

            if (updatedCamera == null)
            {
                return;
            }

            // Only Vapix and camera-removed failures are caught below, leaving the cleared or
            // previous values in place; any other exception reaches the caller.
            try
            {
                var parameters = await this.parametersCache.GetParametersAsync(updatedCamera.Id);
                var presetNames = parameters.HasPtzSupport
                    ? await this.ptzService.GetPresetNamesAsync(ToPtzDevice(updatedCamera))
                    : new string[0];

                // The awaits above let a later call switch cameras, so results are published only
                // if this camera is still the current one; a slow reply for an old camera cannot
                // overwrite a newer one's list.
                if (updatedCamera == this.camera)
                {
                    this.HasPtzSupport = parameters.HasPtzSupport;
                    this.PresetNames = presetNames;
                }
            }
            catch (VapixException vapixException)
            {
                Log.Warn("Unable to get the PTZ presets of {0}: {1}", updatedCamera, vapixException);
            }
            catch (CameraRemovedException)
            {
                Log.Info("Camera removed: {0}", updatedCamera);
            }
        }

        private async Task GotoPresetAsync(string presetName)
        {
            Log.Info("ControlEvent - Go to PTZ preset");
            // Read once, so a camera change during the await does not redirect this request.
            var localCamera = this.camera;
            if (localCamera == null || string.IsNullOrEmpty(presetName))
            {
                return;
            }

            try
            {
                await this.ptzService.GotoPresetAsync(ToPtzDevice(localCamera), presetName);
            }
            catch (VapixException vapixException)
            {
                Log.Warn("Unable to go to PTZ preset {0} of {1}: {2}", presetName, localCamera, vapixException);
            }
        }

        private static PtzDevice ToPtzDevice(Camera camera)
        {
            return new PtzDevice(camera.Id, camera.Address, camera.Port, camera.Credentials, camera.VideoSourceIndex);
        }
    }
}
