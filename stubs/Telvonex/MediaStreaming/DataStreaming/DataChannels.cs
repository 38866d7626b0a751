// Stand-in for the maker's library Telvonex.MediaStreaming: data channels (a connection's two directions) and their errors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.MediaStreaming.DataStreaming
{
    // Reads up to numberBytes (at least one); throws DataStreamingException at the end of the stream.
    public delegate Task<IEnumerable<byte>> ReadDataAsync(int numberBytes, CancellationToken ct);

    public delegate Task WriteDataAsync(IEnumerable<byte> data, CancellationToken ct);

    public interface IDataChannel : IDisposable
    {
        Task<IEnumerable<byte>> ReadAsync(int numberBytes, CancellationToken ct);

        Task WriteAsync(IEnumerable<byte> data, CancellationToken ct);
    }

    public interface IExtendedDataChannel : IDataChannel
    {
        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken ct = default(CancellationToken));

        int Read(byte[] buffer, int offset, int count, CancellationToken ct);

        void Write(byte[] buffer, int offset, int count, CancellationToken ct);
    }

    public class DataStreamingException : Exception
    {
        public DataStreamingException(string message) : base(message)
        {
        }

        public DataStreamingException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public static class StreamDataExtensions
    {
        public static ReadDataAsync ToReadDataAsync(this Stream stream)
        {
            return async (numberBytes, ct) =>
            {
                var buffer = new byte[numberBytes];
                int read;
                try
                {
                    read = await stream.ReadAsync(buffer, 0, numberBytes, ct);
                }
                catch (IOException e)
                {
                    throw new DataStreamingException("Could not read from the stream.", e);
                }

                if (read == 0)
                {
                    throw new DataStreamingException("End of stream reached.");
                }

                return buffer.Take(read).ToArray();
            };
        }

        public static WriteDataAsync ToWriteDataAsync(this Stream stream)
        {
            return async (data, ct) =>
            {
                var bytes = data as byte[] ?? data.ToArray();
                try
                {
                    await stream.WriteAsync(bytes, 0, bytes.Length, ct);
                }
                catch (IOException e)
                {
                    throw new DataStreamingException("Could not write to the stream.", e);
                }
            };
        }
    }
}
