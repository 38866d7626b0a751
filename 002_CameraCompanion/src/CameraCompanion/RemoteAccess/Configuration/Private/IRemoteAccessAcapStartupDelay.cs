/*
 * Exposes one TimeSpan, named as the startup delay for remote access.
 */
namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    using System;

    internal interface IRemoteAccessAcapStartupDelay
    {
        TimeSpan Delay { get; }
    }
}
