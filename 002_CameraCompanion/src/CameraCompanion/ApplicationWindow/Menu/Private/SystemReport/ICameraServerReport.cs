using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// A camera's part of the system report.
    /// </summary>
    public interface ICameraServerReport
    {
        /// <summary>
        /// Writes the camera's server report into <paramref name="outputBaseDirectory"/>, or a file that says why it could not be read.
        /// </summary>
        Task CreateReportAsync(Camera camera, string outputBaseDirectory, CancellationToken ct);
    }
}
