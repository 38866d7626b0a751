/*
 * Tries one password on several device connections, yielding one attempt result; it takes the
 * cancellation token source, not just a token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.LogIn.Private
{
    internal interface ILogInAttemptService
    {
        Task<LogInAttemptResult> TryLogInAsync(string password, IEnumerable<AsyncDeviceConnection> deviceConnections, CancellationTokenSource cts);
    }
}
