/*
 * Forwards joystick movements taken from an item waiter to a PTZ camera as continuous pan/tilt and
 * zoom commands. StartSendingCameraMovementsAsync reads the camera's cached parameters and builds
 * a PtzDevice if pan/tilt or zoom is supported. It then loops through SendMovementsAsync, which
 * sends each movement through SendPtzMovementAsync. The currentCameraMovement field holds the last
 * speeds sent, and each axis command is issued only when its speed differs from that record. When
 * the loop ends for any reason, a stop movement is sent.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.LiveView.MechanicalPtz;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.Vapix;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.LiveView.Joystick.Private
{
    internal class CameraPtzMoveSender : ICameraPtzMoveSender
    {
        private readonly IPtzService ptzService;
        private readonly IDeviceParametersCache parametersCache;
        /// <summary>
        /// Starts at rest, so an all-zero first movement sends nothing.
        /// </summary>
        private CameraMovement currentCameraMovement = new CameraMovement(0, 0, 0);

        public CameraPtzMoveSender(IPtzService ptzService, IDeviceParametersCache parametersCache)
        {
            this.ptzService = ptzService;
            this.parametersCache = parametersCache;
        }

        public async Task StartSendingCameraMovementsAsync(Camera camera, IItemWaiter<CameraMovement> movements, CancellationToken ct)
        {
            try
            {
                var parameters = await parametersCache.GetParametersAsync(camera.Id);
                // A zoom-only camera still gets a device, but its pan/tilt speeds are sent through
                // the same path as any other camera's.
                if (parameters.HasPtzSupport || parameters.HasZoomSupport)
                {
                    var ptzDevice = new PtzDevice(camera.Id, camera.Address, camera.Port, camera.Credentials, camera.VideoSourceIndex);
                    await SendMovementsAsync(ptzDevice, movements, parameters.HasZoomSupport, ct);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation, Vapix failures and camera removal are logged and swallowed here,
                // so the returned task completes normally in each of these cases.
                Log.Info("Stopped sending PTZ move: {0}", camera);
            }
            catch (VapixException vapixException)
            {
                Log.Warn("Error when start sending PTZ events: {0}", vapixException);
            }
            catch (CameraRemovedException)
            {
                Log.Info("Camera removed: {0}", camera);
            }
        }

        private async Task SendMovementsAsync(PtzDevice ptzDevice, IItemWaiter<CameraMovement> movements, bool isZoomSupported, CancellationToken ct)
        {
            try
            {
                // The token is checked only between movements. A cancelled waiter task throws
                // OperationCanceledException when awaited, which leaves the loop and reaches the
                // caller's catch.
                while (!ct.IsCancellationRequested)
                {
                    var movement = await movements.TakeAsync();

                    Log.Info("Send movements: Pan {0}, Tilt {1}, Zoom {2} ", movement.PanSpeed, movement.TiltSpeed, movement.ZoomSpeed);
                    await SendPtzMovementAsync(ptzDevice, movement, isZoomSupported, ct);
                    // The next movement's speeds are compared against this one to decide which
                    // commands to send.
                    currentCameraMovement = movement;
                    Log.Info("Finished send movements: Pan {0}, Tilt {1}, Zoom {2} ", movement.PanSpeed, movement.TiltSpeed, movement.ZoomSpeed);
                }
            }
            finally
            {
                // This runs on every exit from the loop. It sends zero speeds without a token, so
                // the camera is told to halt even after cancellation. The call is not awaited.
                StopMovementAsync(ptzDevice, isZoomSupported).FailOnFaulted();
            }
        }

        private async Task StopMovementAsync(PtzDevice ptzDevice, bool isZoomSupported)
        {
            var stopMovement = new CameraMovement(0, 0, 0);
            await SendPtzMovementAsync(ptzDevice, stopMovement, isZoomSupported, CancellationToken.None);
            currentCameraMovement = stopMovement;
        }

        private async Task SendPtzMovementAsync(PtzDevice ptzDevice, CameraMovement cameraMovement, bool isZoomSupported, CancellationToken ct)
        {
            try
            {
                // Pan/tilt is sent and awaited before zoom, so the two commands never overlap for
                // one movement.
                await StartPanTiltTaskAsync(ptzDevice, cameraMovement, ct);
                await StartZoomTaskAsync(ptzDevice, cameraMovement.ZoomSpeed, isZoomSupported, ct);
            }
            catch (VapixException vapixException)
            {
                // A Vapix error for one movement is logged without rethrowing, so the send loop
                // keeps taking movements.
                Log.Warn("Error when sending PTZ move to address: {0}, port: {1}, {2}", ptzDevice.Address, ptzDevice.Port, vapixException);
            }
        }

        private Task StartPanTiltTaskAsync(PtzDevice device, CameraMovement cameraMovement, CancellationToken ct)
        {
            // Example: the last movement was (10, 0, 0) and the new one is (10, 0, 5). Pan and
            // tilt are unchanged, so only the zoom command is sent.
            return cameraMovement.PanSpeed != currentCameraMovement.PanSpeed || cameraMovement.TiltSpeed != currentCameraMovement.TiltSpeed
                ? ptzService.ContinuousPanTiltMoveAsync(device, cameraMovement.PanSpeed, cameraMovement.TiltSpeed, ct)
                : TaskBuilder.FromIsCompleted();
        }

        private Task StartZoomTaskAsync(PtzDevice device, int zoomSpeed, bool isZoomSupported, CancellationToken ct)
        {
            // Zoom is skipped entirely on cameras without zoom support, whatever speed the
            // movement carries.
            return isZoomSupported && zoomSpeed != currentCameraMovement.ZoomSpeed
                ? ptzService.ContinuousZoomAsync(device, zoomSpeed, ct)
                : TaskBuilder.FromIsCompleted();
        }
    }
}
