/*
 * Innermost removal step: it removes the camera from the camera service by id. It reports the
 * outcome as an already-completed task.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Logging;
    using Telvonex.Core.Threading;

    using CameraCompanion.Cameras;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "There is no point in disposing this.")]
    internal class CameraRemover : ICameraRemover
    {
        private readonly ICameraService cameraService;

        public CameraRemover(ICameraService cameraService)
        {
            this.cameraService = cameraService;
        }

        /// <summary>
        /// Runs synchronously despite returning a task. An exception other than
        /// InvalidOperationException is thrown from the call itself rather than as a faulted task.
        /// </summary>
        public Task<bool> RemoveAsync(Camera cameraToRemove, CancellationToken ct)
        {
            Log.Info("Removing camera: " + cameraToRemove);
            try
            {
                this.cameraService.Remove(cameraToRemove.Id);
                return TaskBuilder.FromResult(true);
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException is read as the camera not existing, and it gives
                // false instead of an exception.
                Log.Warn("Error when removing camera. The camera does not exist. {0}", ex);
                return TaskBuilder.FromResult(false);
            }
        }
    }
}
