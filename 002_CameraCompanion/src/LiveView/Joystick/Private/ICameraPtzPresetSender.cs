using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Joystick.Private
{
    /// <summary>
    /// Sends the camera to the preset of each joystick button pressed, until canceled.
    /// </summary>
    internal interface ICameraPtzPresetSender
    {
        Task StartSendingGotoPresetAsync(Camera camera, IItemWaiter<int> presetIndexCollection, CancellationToken ct);
    }
}
