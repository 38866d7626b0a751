/*
 * Sets each image source's capture frequency to the frequency the location reports. It first asks
 * for the location's frequency and stops when the location has both frequencies. Otherwise it
 * reads the number of sources and then their current capture frequencies. It writes only the
 * sources that have the parameter and differ from the target, all in one set call.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency.Private
{
    /// <summary>
    /// Sets the capture frequency of each image source of a camera to the power-line frequency of the user's location. Where
    /// the location has both frequencies (or none is known) the camera keeps its own; a camera without the parameter has no
    /// choice of frequency.
    /// </summary>
    internal class CaptureFrequencyService : ICaptureFrequencyService
    {
        private readonly IDeviceParamClient paramClient;
        private readonly IPowerLineFrequency powerLineFrequency;

        public CaptureFrequencyService(IDeviceParamClient paramClient, IPowerLineFrequency powerLineFrequency)
        {
            this.paramClient = paramClient;
            this.powerLineFrequency = powerLineFrequency;
        }

        public async Task SetCaptureFrequencyAsync(VapixDevice device, int geoid)
        {
            var frequency = powerLineFrequency.GetFrequency(geoid);
            // With AC50And60Hz there is no single target, so the camera's own setting is kept and
            // nothing is read from it.
            if (frequency == RegionFrequency.AC50And60Hz)
            {
                Log.Info("Location {0} has no single power-line frequency, capture frequency left on {1}:{2}", geoid, device.Address, device.Port);
                return;
            }

            var sources = await paramClient.GetParametersAsync(device, new[] { ImageSource.NbrOfSources });
            int count;
            // NumberStyles.None accepts digits only, so missing, empty or signed text falls back
            // to one source; "2" gives the names for sources 0 and 1.
            if (!int.TryParse(sources[ImageSource.NbrOfSources], NumberStyles.None, CultureInfo.InvariantCulture, out count))
            {
                count = 1;
            }

            var names = Enumerable.Range(0, count).Select(i => ImageSource.I(i).Sensor.CaptureFrequency).ToList();
            var current = await paramClient.GetParametersAsync(device, names);
            var value = frequency == RegionFrequency.AC60Hz ? "60" : "50";
            var parameters = new NameValueCollection();
            // A null current value means the source lacks the parameter and is skipped, as is one
            // already at the target; with target "60", a source reading "50" is added.
            foreach (var name in names.Where(n => current[n] != null && current[n] != value))
            {
                parameters.Add(name, value);
            }

            // When nothing differs, no set call is made at all.
            if (parameters.Count == 0)
            {
                Log.Info("Capture frequency already {0} Hz or not supported on {1}:{2}", value, device.Address, device.Port);
                return;
            }

            Log.Info("Set capture frequency {0} Hz on {1}:{2}", value, device.Address, device.Port);
            await paramClient.SetParametersAsync(device, parameters);
        }
    }
}
