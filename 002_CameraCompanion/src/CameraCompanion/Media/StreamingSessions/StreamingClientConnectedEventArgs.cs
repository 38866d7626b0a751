/*
 * Event data naming the connection point a streaming client connected to. The value is fixed at
 * construction and is not null-checked.
 */
using System;

namespace CameraCompanion.Media.StreamingSessions
{
    public class StreamingClientConnectedEventArgs : EventArgs
    {
        private readonly ConnectionPoint connectionPoint;

        public StreamingClientConnectedEventArgs(ConnectionPoint connectionPoint)
        {
            this.connectionPoint = connectionPoint;
        }

        public ConnectionPoint ConnectionPoint
        {
            get { return connectionPoint; }
        }
    }
}
