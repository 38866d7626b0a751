using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// Turns a camera's picture a step to the right or left, among the rotations it supports.
    /// </summary>
    public interface IRotationService
    {
        Task<CameraConfiguration> RotateAsync(Camera camera, CameraConfiguration cameraConfiguration, RotateDirection direction);
    }
}
