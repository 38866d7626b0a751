/*
 * Overall timeout, and the polling interval, for waiting until setup is ready.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    using System;

    internal interface ISetupReadyTimeoutProvider
    {
        TimeSpan Timeout { get; }

        TimeSpan PollingInterval { get; }
    }
}
