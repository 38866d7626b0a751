/*
 * Supplies a fixed startup delay of five seconds, built as a new TimeSpan on every read.
 */
namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    using System;

    internal class RemoteAccessAcapStartupDelay : IRemoteAccessAcapStartupDelay
    {
        public TimeSpan Delay
        {
            get { return TimeSpan.FromSeconds(5); }
        }
    }
}
