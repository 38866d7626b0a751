using System.Collections.Generic;
using Telvonex.Vapix;

namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// A fisheye camera whose tilt orientation is not set, with the names of the wizard's cameras it shows.
    /// </summary>
    public class TiltOrientationDevice
    {
        public TiltOrientationDevice(VapixDevice device, string serialNumber, IList<string> cameraNames)
        {
            Device = device;
            SerialNumber = serialNumber;
            CameraNames = cameraNames;
        }

        public VapixDevice Device { get; private set; }

        public string SerialNumber { get; private set; }

        public IList<string> CameraNames { get; private set; }
    }
}
