using System;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Media.Video.Private
{
    /// <summary>
    /// The waits between reconnections of one video: the first after the configured first interval, each further one
    /// twice as long as the one before, up to the configured longest; a video that plays again starts over.
    /// </summary>
    internal class ReconnectionTimer : IReconnectionTimer
    {
        private readonly object syncRoot = new object();
        private readonly ConnectionConfiguration configuration;
        private TimeSpan? lastInterval;

        public ReconnectionTimer(IConnectionConfigurationSetting connectionConfigurationSetting)
        {
            Parameter.RequiresNotNull(connectionConfigurationSetting, nameof(connectionConfigurationSetting));

            configuration = connectionConfigurationSetting.Value;
        }

        public TimeSpan NextReconnectionInterval()
        {
            lock (syncRoot)
            {
                TimeSpan next = lastInterval.HasValue
                    ? TimeSpan.FromTicks(Math.Min(lastInterval.Value.Ticks * 2, configuration.MaxReconnectionInterval.Ticks))
                    : configuration.FirstReconnectionInterval;
                lastInterval = next;
                return next;
            }
        }

        public void ReportSuccess()
        {
            lock (syncRoot)
            {
                lastInterval = null;
            }
        }
    }
}
