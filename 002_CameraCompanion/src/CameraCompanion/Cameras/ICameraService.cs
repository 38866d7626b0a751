using System.Collections.Generic;
using Telvonex.Core.DependencyInjection;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The current site's cameras, while a user is logged in to the site.
    /// </summary>
    [SingleInstance]
    public interface ICameraService
    {
        bool IsLoggedIn { get; set; }

        IReadOnlyCollection<Camera> Cameras { get; }

        Camera TryGetCamera(CameraId id);

        void AddRange(IEnumerable<Camera> cameras);

        void Remove(CameraId id);

        void ChangeName(CameraId id, string name);

        void ChangePassword(CameraId id, string newPassword);

        void ReorderCameras(IEnumerable<Camera> cameras);
    }
}
