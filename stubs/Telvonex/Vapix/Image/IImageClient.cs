// Stand-in for the maker's library Telvonex.Vapix: still images of a video source.
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Image
{
    public interface IImageClient
    {
        /// <summary>A JPEG snapshot of the video source.</summary>
        Task<byte[]> GetSnapshotAsync(VapixVideoSource videoSource, SnapshotOptions options, CancellationToken ct);
    }
}
