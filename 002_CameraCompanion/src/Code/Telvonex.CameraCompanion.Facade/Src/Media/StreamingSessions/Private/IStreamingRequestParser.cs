/*
 * Parses a streaming request either asynchronously from a data-reading delegate with cancellation,
 * or directly from an HTTP request that is already parsed.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.MediaStreaming.DataStreaming;
using Telvonex.MediaStreaming.Protocols.Http;

namespace CameraCompanion.Media.StreamingSessions.Private
{
	internal interface IStreamingRequestParser
	{
        Task<StreamingRequest> ParseAsync(ReadDataAsync readDataAsync, CancellationToken ct);
        StreamingRequest Parse(HttpRequest httpRequest);
	}
}
