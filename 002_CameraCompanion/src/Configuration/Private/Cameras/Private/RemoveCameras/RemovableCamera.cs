/*
 * Holds a camera together with facts about its storage: the network share path, whether it has
 * active recordings, and whether it stores to an automatically configurable NAS.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Diagnostics.CodeAnalysis;

    using Telvonex.UI.Mvvm;

    using CameraCompanion.Cameras;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "There is no point in disposing this.")]
    internal class RemovableCamera
    {
        /// <summary>
        /// All four values are set only here; the private setters keep them fixed afterwards.
        /// </summary>
        public RemovableCamera(Camera camera, string networkSharePath, bool hasActiveRecordings, bool isStoringToAutoConfiguratbleNas)
        {
            this.Camera = camera;
            this.NetworkSharePath = networkSharePath;
            this.HasActiveRecordings = hasActiveRecordings;
            this.IsStoringToAutoConfigurableNas = isStoringToAutoConfiguratbleNas;
        }

        public Camera Camera { get; private set; }

        public string NetworkSharePath { get; private set; }

        public bool HasActiveRecordings { get; private set; }

        public bool IsStoringToAutoConfigurableNas { get; private set; }
    }
}
