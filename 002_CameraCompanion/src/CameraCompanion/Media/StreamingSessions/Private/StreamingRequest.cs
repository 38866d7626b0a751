/*
 * Holds the immutable result of parsing a streaming request: the requested Guid and an optional
 * start position. The position is null when the query carried none.
 */
using System;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    internal class StreamingRequest
    {
        private readonly Guid identifier;
        private readonly TimeSpan? position;

        public StreamingRequest(Guid identifier, TimeSpan? position = null)
        {
            this.identifier = identifier;
            this.position = position;
        }

        public Guid Identifier
        {
            get { return identifier; }
        }

        public TimeSpan? Position
        {
            get { return position; }
        }
    }
}
