using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Joystick.Private
{
    /// <summary>
    /// Sends the joystick's movements to a camera as continuous pan, tilt and zoom until canceled.
    /// </summary>
    internal interface ICameraPtzMoveSender
    {
        Task StartSendingCameraMovementsAsync(Camera camera, IItemWaiter<CameraMovement> movements, CancellationToken ct);
    }
}
