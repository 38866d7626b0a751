/*
 * Asynchronous operations on one camera's LED light: whether it has one, whether it is on, and
 * turning it on at a level or off; three take a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Light.Private
{
    /// <summary>
    /// Controls a camera's LED light.
    /// </summary>
    internal interface ILightControlService
    {
        Task TurnLightOnAsync(Camera camera, int lightLevel, CancellationToken token);

        Task TurnLightOffAsync(Camera camera, CancellationToken token);

        Task<bool> GetLightExistsAsync(Camera camera);

        Task<bool> IsLightOnAsync(Camera camera, CancellationToken token);
    }
}
