/*
 * Mains frequency of a region: 50 Hz, 60 Hz, or both.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency
{
    internal enum RegionFrequency
    {
        AC50Hz,
        AC60Hz,
        AC50And60Hz
    }
}
