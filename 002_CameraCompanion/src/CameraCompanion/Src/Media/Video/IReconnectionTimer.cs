/*
 * Supplies the wait before the next reconnection attempt; ReportSuccess reports that a connection
 * succeeded.
 */
using System;

namespace CameraCompanion.Media.Video
{
    internal interface IReconnectionTimer
    {
        TimeSpan NextReconnectionInterval();
        void ReportSuccess();
    }
}
