/*
 * Supplies fixed timing for polling one-time setup readiness: a 300-second overall timeout and a
 * 2-second interval, which allows at most about 150 polls.
 */
using System;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    internal class SetupReadyTimeoutProvider : ISetupReadyTimeoutProvider
    {
        /// <summary>
        /// Both values are in seconds and are converted by TimeSpan.FromSeconds.
        /// </summary>
        private const int TimeOut = 300;
        private const int PollingIntervalTime = 2;

        /// <summary>
        /// Gets the timeout
        /// </summary>
        public TimeSpan Timeout
        {
            get
            {
                return TimeSpan.FromSeconds(TimeOut);
            }
        }

        /// <summary>
        /// Gets the polling interval
        /// </summary>
        public TimeSpan PollingInterval
        {
            get
            {
                return TimeSpan.FromSeconds(PollingIntervalTime);
            }
        }
    }
}
