/*
 * Wraps another removal operation and first deactivates the camera's record configurations through
 * the configuration service. Only then does it delegate. The wrapped operation's result is
 * returned unchanged.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Logging;

    using CameraCompanion.Cameras;
    using CameraCompanion.Configuration.ConfigurationTasks;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "There is no point in disposing this.")]
    internal class RecordingsStopper : IRecordingsStopper
    {
        private readonly IRemoveCameraOperation removeCameraOperation;
        private readonly ICameraConfigurationService cameraConfigurationService;

        public RecordingsStopper(IRemoveCameraOperation removeCameraOperation, ICameraConfigurationService cameraConfigurationService)
        {
            this.removeCameraOperation = removeCameraOperation;
            this.cameraConfigurationService = cameraConfigurationService;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "removeCameraOperation", Justification = "Equal name to a field is allowed for private stuff.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Should be replaced with SOLID code in the future.")]
        public async Task<bool> RemoveAsync(Camera cameraToRemove, CancellationToken ct)
        {
            Log.Info("Stopping recordings for camera: {0}", cameraToRemove);
            await this.cameraConfigurationService.DeactivateRecordConfigurationsAsync(cameraToRemove);
            return await this.removeCameraOperation.RemoveAsync(cameraToRemove, ct);
        }
    }
}
