/*
 * Turns preset indexes taken from an item waiter into go-to-preset commands for a PTZ camera. When
 * the cached parameters report PTZ support, the camera's preset names are fetched once. The loop
 * then maps each index to a name by position and sends that name. A Vapix error on one preset is
 * logged and the loop continues; errors during setup or cancellation end the method after logging.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.LiveView.MechanicalPtz;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LiveView.Joystick.Private
{
    internal class CameraPtzPresetSender : ICameraPtzPresetSender
    {
        private readonly IPtzService ptzService;
        private readonly IDeviceParametersCache parametersCache;

        public CameraPtzPresetSender(IPtzService ptzService, IDeviceParametersCache parametersCache)
        {
            this.ptzService = ptzService;
            this.parametersCache = parametersCache;
        }

        public async Task StartSendingGotoPresetAsync(Camera camera, IItemWaiter<int> presetIndexCollection, CancellationToken ct)
        {
            try
            {
                var parameters = await parametersCache.GetParametersAsync(camera.Id);
                // Unlike the movement sender, zoom-only cameras are not served here.
                if (parameters.HasPtzSupport)
                {
                    var ptzDevice = new PtzDevice(camera.Id, camera.Address, camera.Port, camera.Credentials, camera.VideoSourceIndex);
                    // Names are read once per call, so presets added or renamed later are not seen
                    // until the method is started again.
                    var ptzPresets = await ptzService.GetPresetNamesAsync(ptzDevice);

                    await SendGotoPresetAsync(ptzDevice, presetIndexCollection, ptzPresets, ct);
                }
            }
            catch (OperationCanceledException)
            {
                Log.Info("Stopped sending go to presets: {0}", camera);
            }
            catch (VapixException vapixException)
            {
                Log.Warn("Error when getting presets: {0}", vapixException);
            }
            catch (CameraRemovedException)
            {
                Log.Info("Camera removed: {0}", camera);
            }
        }

        private async Task SendGotoPresetAsync(PtzDevice device, IItemWaiter<int> presetIndexCollection, IList<string> ptzPresets, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                var presetIndex = await presetIndexCollection.TakeAsync();

                // An index at or past the end of the list is dropped without a log entry. For
                // example, with three names, index 3 is ignored.
                if (ptzPresets.Count > presetIndex)
                {
                    try
                    {
                        Log.Info("Go to preset {0}.", ptzPresets[presetIndex]);
                        await ptzService.GotoPresetAsync(device, ptzPresets[presetIndex]);
                        Log.Info("Finished go to preset {0}", ptzPresets[presetIndex]);
                    }
                    catch (VapixException vapixException)
                    {
                        Log.Warn("Error when sending goto ptz preset to Address: {0}, Port: {1}, {2}", device.Address, device.Port, vapixException);
                    }
                }
            }
        }
    }
}
