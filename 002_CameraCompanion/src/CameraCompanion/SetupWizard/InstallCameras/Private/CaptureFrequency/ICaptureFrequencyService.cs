/*
 * Sets the capture frequency on a device from an integer geographic id.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency
{
    using System.Threading.Tasks;

    using Telvonex.Vapix;

    internal interface ICaptureFrequencyService
    {
        Task SetCaptureFrequencyAsync(VapixDevice device, int geoid);
    }
}
