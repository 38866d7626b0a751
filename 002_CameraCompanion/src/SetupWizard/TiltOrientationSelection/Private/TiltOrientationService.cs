/*
 * Groups the wizard's cameras by serial number and queries each physical device once, all in
 * parallel, for its dewarp and tilt orientation parameters. Returns only the devices that dewarp
 * and have no tilt orientation, each with the names of all its wizard cameras.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Parameters = Telvonex.Vapix.Parameters;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.SetupWizard.TiltOrientationSelection.Private
{
    /// <summary>
    /// Finds the fisheye cameras (those that dewarp their image) among the wizard's cameras whose tilt orientation is not set.
    /// A camera that cannot be read is left out: the install reports it.
    /// </summary>
    internal class TiltOrientationService : ITiltOrientationService
    {
        private readonly IDeviceParamClient paramClient;

        public TiltOrientationService(IDeviceParamClient paramClient)
        {
            this.paramClient = paramClient;
        }

        public async Task<IEnumerable<TiltOrientationDevice>> GetUnsetDevicesAsync(IEnumerable<WizardCamera> cameras, CancellationToken ct)
        {
            // Several wizard cameras can share one serial number. Grouping keeps one request per
            // device, made with the first camera's connection.
            var devices = cameras.GroupBy(camera => camera.SerialNumber).ToList();
            var unset = await Task.WhenAll(devices.Select(device => GetUnsetDeviceAsync(device.ToList(), ct)));
            // Drops the nulls left by devices that were skipped or could not be read.
            return unset.Where(device => device != null).ToList();
        }

        private async Task<TiltOrientationDevice> GetUnsetDeviceAsync(IList<WizardCamera> cameras, CancellationToken ct)
        {
            var device = cameras.First().ToVapixDevice();
            var tiltOrientation = Parameters.ImageSource.I(0).CameraTiltOrientation;
            try
            {
                var parameters = await paramClient.GetParametersAsync(device, new[] { Parameters.Properties.Image.Dewarp, tiltOrientation }, ct);
                // The device is skipped when its dewarp property is empty (not fisheye) or its
                // tilt orientation already has a value. Only a device with dewarp set and tilt
                // orientation empty goes on.
                if (string.IsNullOrWhiteSpace(parameters[Parameters.Properties.Image.Dewarp]) || !string.IsNullOrWhiteSpace(parameters[tiltOrientation]))
                {
                    return null;
                }
            }
            catch (VapixException e)
            {
                // Only VapixException is caught here; any other failure propagates through
                // Task.WhenAll to the caller.
                Log.Warn("Could not read the tilt orientation of {0}:{1}: {2}", device.Address, device.Port, e.Message);
                return null;
            }

            Log.Info("Tilt orientation of {0} is not set", cameras.First().SerialNumber);
            return new TiltOrientationDevice(device, cameras.First().SerialNumber, cameras.Select(camera => camera.Name).ToList());
        }
    }
}
