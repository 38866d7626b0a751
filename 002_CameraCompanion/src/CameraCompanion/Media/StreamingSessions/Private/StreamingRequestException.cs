/*
 * Signals a rejected streaming request: malformed HTTP, end of the source stream, a method other
 * than GET, an identifier that is not a Guid, or a bad position. The protected constructor
 * supports [Serializable].
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.Media.StreamingSessions.Private
{
    [Serializable]
    internal class StreamingRequestException : Exception
    {
        public StreamingRequestException()
        {
        }

        public StreamingRequestException(string message) : base(message)
        {
        }

        public StreamingRequestException(string message, Exception inner) : base(message, inner)
        {
        }

        protected StreamingRequestException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
