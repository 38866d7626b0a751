/*
 * Event data pairing a connection point with the StreamingSessionError raised for it. Both values
 * are fixed at construction, and neither is null-checked, so a handler may receive null.
 */
using System;

namespace CameraCompanion.Media.StreamingSessions
{
    public class StreamingSessionErrorEventArgs : EventArgs
    {
        private readonly ConnectionPoint connectionPoint;
        private readonly StreamingSessionError error;

        public StreamingSessionErrorEventArgs(ConnectionPoint connectionPoint, StreamingSessionError error)
        {
            this.connectionPoint = connectionPoint;
            this.error = error;
        }

        public ConnectionPoint ConnectionPoint
        {
            get { return connectionPoint; }
        }

        public StreamingSessionError Error
        {
            get { return error; }
        }
    }
}
