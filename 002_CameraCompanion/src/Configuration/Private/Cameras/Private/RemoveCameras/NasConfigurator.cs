/*
 * Wraps another removal operation and turns failures to reach the NAS or the camera into a false
 * result. A WebException, a VapixException or a NullReferenceException is logged as a warning and
 * gives false. Any other exception still reaches the caller.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Logging;
    using Telvonex.Core.Threading;
    using Telvonex.Vapix;

    using CameraCompanion.Cameras;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "There is no point in disposing this.")]
    internal class NasConfigurator : INasConfigurator
    {
        private readonly IRemoveCameraOperation removeCameraOperation;

        public NasConfigurator(IRemoveCameraOperation removeCameraOperation)
        {
            this.removeCameraOperation = removeCameraOperation;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "removeCameraOperation", Justification = "Equal name to a field is allowed for private stuff.")]
        public async Task<bool> RemoveAsync(Camera cameraToRemove, CancellationToken ct)
        {
            Log.Info("Removing camera {0} from site and re-configuring connected NAS.", cameraToRemove);

            try
            {
                // The await sits inside the try, so faults from the wrapped operation's task are
                // caught here as well as synchronous throws.
                return await this.removeCameraOperation.RemoveAsync(cameraToRemove, ct);
            }
            catch (WebException ex)
            {
                Log.Warn("Failed to contact NAS. {0}", ex);
            }
            catch (VapixException ex)
            {
                // The camera is named as address:port, so the warning shows which device failed.
                Log.Warn(string.Format(
                    CultureInfo.InvariantCulture,
                    "Failed to unmount or unbind a network share from camera {0}:{1} Error {2}.",
                    cameraToRemove.Address,
                    cameraToRemove.Port,
                    ex));
            }
            catch (NullReferenceException ex)
            {
                Log.Warn("Network share was not found. {0}", ex);
            }

            // Reached only after one of the three handled exceptions. On success the wrapped
            // result is returned from inside the try.
            return false;
        }
    }
}
