using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Cameras.Snapshot
{
    public interface ISnapshotService
    {
        /// <summary>
        /// A JPEG of the video source, at the camera's resolution closest to the desired one.
        /// </summary>
        Task<Stream> GetSnapshotAsync(string address, int port, NetworkCredential credentials, int videoSourceIndex, bool isMultiplePortDevice, CancellationToken ct, Resolution desiredResolution = null, bool useOverview = false);
    }
}
