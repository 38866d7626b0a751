/*
 * Internal contract for one tilt orientation row: the device, its camera names text and its
 * orientation, with an async load hook.
 */
using Telvonex.Dewarp;
using CameraCompanion.SetupWizard;
using System.Threading.Tasks;

namespace CameraCompanion.Components.SetupWizard.TiltOrientationSelection
{
    internal interface IDeviceTiltOrientationViewModel
    {
        TiltOrientationDevice TiltOrientationDevice { get; }
        string CameraNames { get; }
        TiltOrientation TiltOrientation { get; }

        Task OnLoadedAsync();
    }
}
