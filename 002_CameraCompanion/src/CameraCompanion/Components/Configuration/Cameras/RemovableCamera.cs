/*
 * Immutable record of a camera chosen for removal, with its share path, whether it still has
 * active recordings and whether it stores to an auto-configurable NAS; the constructor sets every
 * value.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Components.Configuration.Cameras
{
    internal class RemovableCamera
    {
        public RemovableCamera(Camera camera, string networkSharePath, bool hasActiveRecordings, bool isStoringToAutoConfiguratbleNas)
        {
            Camera = camera;
            NetworkSharePath = networkSharePath;
            HasActiveRecordings = hasActiveRecordings;
            IsStoringToAutoConfigurableNas = isStoringToAutoConfiguratbleNas;
        }

        public Camera Camera { get; private set; }

        public string NetworkSharePath { get; private set; }

        public bool HasActiveRecordings { get; private set; }

        public bool IsStoringToAutoConfigurableNas { get; private set; }
    }
}
