using System;

namespace CameraCompanion.Components.Configuration.InternetAccess
{
    /// <summary>
    /// The provider for the delay between stopping and starting the remote access acap application.
    /// </summary>
    public interface IRemoteAccessAcapStartupDelay
    {
        /// <summary>
        /// Gets the timespan of the delay.
        /// </summary>
        TimeSpan Delay { get; }
    }
}
