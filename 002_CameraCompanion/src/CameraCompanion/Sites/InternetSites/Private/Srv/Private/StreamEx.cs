/*
 * Wraps a stream's Begin/End read and write methods in tasks that honor a cancellation token by
 * closing the stream when it fires. The exceptions a closed stream then raises become
 * TaskCanceledException. ReadDataAsync builds on the read wrapper to keep reading until an exact
 * byte count has arrived.
 */
namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.Core.Threading;
    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

    [SuppressMessage(
        "Microsoft.Naming",
        "CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
        Justification = "The Ex suffix is used to indicate that the class contains extension methods.")]
    [SuppressMessage(
        "Telvonex.StyleCop.CodeRules",
        "AX1004:MethodsReturningTasksShouldHaveAsyncSuffix",
        Justification = "Method names might conflict with Stream class.")]
    internal static class StreamEx
    {
        [NotNull]
        internal static async Task WriteAsyncEx(this Stream stream, [NotNull]byte[] buffer, int offset, int count, CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                await TaskBuilder.FromIsCanceled();
            }

            // Closing is how the pending write is aborted; the registration is disposed when the
            // block ends, so a later cancellation no longer closes the stream, but once fired the
            // stream stays unusable.
            using (ct.Register(stream.Close))
            {
                try
                {
                    await Task.Factory.FromAsync(stream.BeginWrite, stream.EndWrite, buffer, offset, count, null);
                }
                catch (IOException)
                {
                    // An IOException counts as cancellation only when the token has fired, because
                    // closing mid-operation can surface as one; otherwise it is a transport error
                    // and is rethrown.
                    if (ct.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }

                    throw;
                }
                catch (ObjectDisposedException)
                {
                    throw new TaskCanceledException();
                }
                catch (InvalidOperationException)
                {
                    throw new TaskCanceledException();
                }
            }
        }

        internal static async Task<IEnumerable<byte>> ReadDataAsync([NotNull]this Stream stream, int numberBytes, CancellationToken ct)
        {
            var buffer = new byte[numberBytes];
            var offset = 0;
            // A single read may return fewer bytes than asked, so the loop repeats; asking for 2
            // may take two reads of one byte each. A count of zero returns an empty buffer without
            // reading.
            while (offset < buffer.Length)
            {
                ct.ThrowIfCancellationRequested();
                var numBytesRead = await ReadAsyncEx(stream, buffer, offset, buffer.Length - offset, ct);
                // A read returning zero bytes means the peer closed the stream before the count
                // was reached.
                if (numBytesRead == 0)
                {
                    throw new EndOfStreamException("Unexpected end of stream.");
                }

                offset += numBytesRead;
            }

            return buffer.AsEnumerable();
        }

        [NotNull]
        private static async Task<int> ReadAsyncEx(this Stream stream, [NotNull]byte[] buffer, int offset, int count, CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                return await TaskBuilder.FromIsCanceled<int>();
            }

            using (ct.Register(stream.Close))
            {
                try
                {
                    return await Task<int>.Factory.FromAsync(stream.BeginRead, stream.EndRead, buffer, offset, count, null);
                }
                catch (IOException)
                {
                    if (ct.IsCancellationRequested)
                    {
                        throw new TaskCanceledException();
                    }

                    throw;
                }
                catch (ObjectDisposedException)
                {
                    throw new TaskCanceledException();
                }
                catch (InvalidOperationException)
                {
                    throw new TaskCanceledException();
                }
            }
        }
    }
}
