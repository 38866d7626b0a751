/*
 * Maps an integer geo id to the power line RegionFrequency of that region.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency.Private
{
    internal interface IPowerLineFrequency
    {
        RegionFrequency GetFrequency(int geoId);
    }
}
