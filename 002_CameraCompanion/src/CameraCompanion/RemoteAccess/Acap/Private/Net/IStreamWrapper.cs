/*
 * Disposable stream abstraction taken by the setup messaging calls: reads and writes by offset and
 * length, copying to another wrapper with a buffer size, closing, and access to the underlying
 * Stream.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IStreamWrapper : IDisposable
    {
        Task<int> ReadAsync(byte[] buffer, int offset, int length, CancellationToken ct);

        Task WriteAsync(byte[] buffer, int offset, int length, CancellationToken ct);

        Stream GetInnerStream();

        void Close();

        Task CopyToAsync(IStreamWrapper destination, int bufferSize, CancellationToken ct);
    }
}
