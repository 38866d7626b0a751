/*
 * Supplies a fixed five-second delay to the remote access startup contract.
 */
using System;

namespace CameraCompanion.Components.Configuration.InternetAccess
{
    internal class RemoteAccessAcapStartupDelay : IRemoteAccessAcapStartupDelay
    {
        public TimeSpan Delay
        {
            get { return TimeSpan.FromSeconds(5); }
        }
    }
}
