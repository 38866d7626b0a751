/*
 * Wraps a UDP receive task in a new task that reports socket shutdown as cancellation instead of
 * failure. Success and cancellation pass straight through. A disposed socket, or a socket error of
 * Interrupted or OperationAborted, becomes cancellation. Other socket errors fail with
 * SsdpException, and any other exception is logged and passed on unchanged.
 */
namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery.Private
{
    using System;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    using Telvonex.Core.Logging;

    internal class ExceptionConverter : IExceptionConverter
    {
        public Task ConvertUdpExceptionsAsync(Task input)
        {
            var tcs = new TaskCompletionSource<object>();

            // Every handler uses a Try method, so whichever outcome reaches tcs first is kept and
            // later attempts are ignored.
            input.Then(() => tcs.TrySetResult(null))
                 .Canceled(() => tcs.TrySetCanceled())
                 .Catch().Exception<ObjectDisposedException>(
                     ex =>
                         {
                             Log.Info("Socket was disposed, stop receiver.");
                             return tcs.TrySetCanceled();
                         })
                 .Catch().Exception<SocketException>(
                     ex =>
                         {
                             if ((ex.SocketErrorCode == SocketError.Interrupted) || (ex.SocketErrorCode == SocketError.OperationAborted))
                             {
                                 Log.Info("Socket was closed, stop receiver.");
                                 return tcs.TrySetCanceled();
                             }

                             return tcs.TrySetException(new SsdpException("Search failed", ex));
                         })
                 .Catch().Exception<Exception>(
                     ex =>
                         {
                             Log.Error("Unknown error occurred {0}", ex);
                             return tcs.TrySetException(ex);
                         });

            return tcs.Task;
        }
    }
}
