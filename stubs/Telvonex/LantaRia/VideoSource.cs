// Stand-in for the maker's library LantaRia (DirectShow video element): the opening of a video source, the part of the
// element that holds no WPF type. A source has opened when its stream has come to its first video frame to show: the
// frames read until then are handed on with the stream. A source that cannot be reached or answers with no stream, and a
// stream that ends or breaks before that frame, did not open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.MediaStreaming;

namespace LantaRia
{
    public sealed class VideoSource
    {
        // HRESULT_FROM_WIN32(ERROR_CONNECTION_REFUSED): the source did not open.
        private const int ConnectionRefused = unchecked((int)0x800704C9);

        // VFW_E_NOT_FOUND: the source answered with no stream.
        private const int NoStream = unchecked((int)0x80040216);

        private VideoSource(Stream stream, Queue<MediaFrame> frames)
        {
            this.Stream = stream;
            this.Frames = frames;
        }

        public Stream Stream { get; }

        // The frames read to open the source, its first video frame to show the last.
        public Queue<MediaFrame> Frames { get; }

        // Connects, reads the answer's head and the stream up to its first video frame to show.
        public static async Task<VideoSource> OpenAsync(Uri url, CancellationToken ct)
        {
            var stream = await OpenStreamAsync(url, ct);
            try
            {
                var frames = new Queue<MediaFrame>();
                MediaFrame frame;
                do
                {
                    frame = await MediaFrameFormat.ReadAsync(stream, ct);
                    if (frame == null || frame.MajorFormat == MajorFormat.EndOfStream)
                    {
                        throw new TelvonexVideoException("The video source ended before its first frame.", ConnectionRefused);
                    }

                    frames.Enqueue(frame);
                }
                while (frame.MajorFormat != MajorFormat.Video || frame.IsPreroll);

                return new VideoSource(stream, frames);
            }
            catch (Exception e) when (e is IOException || e is HttpRequestException || e is MediaException)
            {
                stream.Dispose();
                throw new TelvonexVideoException("The video source broke before its first frame: " + e.Message, ConnectionRefused);
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }

        private static async Task<Stream> OpenStreamAsync(Uri url, CancellationToken ct)
        {
            var client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
            HttpResponseMessage response;
            try
            {
                response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct);
            }
            catch (HttpRequestException e)
            {
                client.Dispose();
                throw new TelvonexVideoException("The video source did not open: " + e.Message, ConnectionRefused);
            }

            if (!response.IsSuccessStatusCode)
            {
                response.Dispose();
                client.Dispose();
                throw new TelvonexVideoException("The video source has no stream: " + (int)response.StatusCode + " " + response.ReasonPhrase, NoStream);
            }

            return await response.Content.ReadAsStreamAsync(ct);
        }
    }
}
