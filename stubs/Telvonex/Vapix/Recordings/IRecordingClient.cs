// Stand-in for the maker's library Telvonex.Vapix: lists a camera's recordings.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Recordings
{
    public interface IRecordingClient
    {
        Task<IEnumerable<VapixRecording>> ListRecordingsAsync(VapixVideoSource videoSource, bool isMultiplePortDevice, SearchOptions options, CancellationToken ct);
    }
}
