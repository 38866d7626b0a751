using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// Reads and sets the text and date/time a camera shows over its video.
    /// </summary>
    public interface IVideoStreamOverlayService
    {
        Task<CameraConfiguration> SetVideoStreamOverlayAsync(Camera camera, CameraConfiguration cameraConfiguration, OverlaySettings overlaySettings);

        Task<OverlaySettings> GetOverlaySettingsAsync(Camera camera);
    }
}
