/*
 * Declares the settings-backed list of stored cameras: it can be read, added to, removed from by
 * id, and reordered, and one camera can be renamed. AddRange and RemoveRange return a read-only
 * collection, and RenameCamera returns a stored camera.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telvonex.Core.DependencyInjection;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// The camera list kept in the current site's settings.
    /// </summary>
    [SingleInstance]
    public interface ICameraListSettingService
    {
        ReadOnlyCollection<StoredCamera> Cameras { get; }

        ReadOnlyCollection<StoredCamera> AddRange(IList<StoredCamera> cameras);

        ReadOnlyCollection<StoredCamera> RemoveRange(IEnumerable<CameraId> ids);

        StoredCamera RenameCamera(StoredCamera camera, string name);

        void ReorderCameras(IList<StoredCamera> cameras);
    }
}
