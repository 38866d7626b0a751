/*
 * Declares the contract for deciding which stream profile quality a camera may actually use.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.LiveView.Private
{
    internal interface IStreamProfileQualityRegulationService
    {
        StreamProfileQuality GetAllowedStreamProfileQuality(Camera camera, StreamProfileQuality requestedQuality);
    }
}
