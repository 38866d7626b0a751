using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Light
{
    /// <summary>
    /// The LED light of the camera shown: whether it has one, and switching it on and off.
    /// </summary>
    public interface ILightControlViewModel
    {
        /// <summary>
        /// Makes the camera given the one whose light is shown and switched.
        /// </summary>
        Task UpdateCameraAsync(Camera updatedCamera);
    }
}
