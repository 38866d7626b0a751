using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    public interface IParameterService
    {
        /// <summary>
        /// What a camera tells of itself; null when it leaves out a parameter that a camera has.
        /// </summary>
        Task<CameraInfo> GetCameraInfoAsync(string address, int port, NetworkCredential credentials, CancellationToken ct);
    }
}
