/*
 * Immutable pair of the host view model and the camera that OpenStorageDialogCommand is built for.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    using global::Telvonex.Core.Contracts;
    using global::Telvonex.UI.Mvvm;

    using global::CameraCompanion.Cameras;

    internal class OpenStorageDialogCommandParameters
    {
        /// <summary>
        /// Both values are required, because the command dereferences the camera in its constructor
        /// and uses the host view model as the owner of its dialogs.
        /// </summary>
        public OpenStorageDialogCommandParameters(IViewModelBase hostViewModel, Camera camera)
        {
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));
            Parameter.RequiresNotNull(camera, nameof(camera));

            this.HostViewModel = hostViewModel;
            this.Camera = camera;
        }

        public IViewModelBase HostViewModel { get; private set; }

        public Camera Camera { get; private set; }
    }
}
