/*
 * Exception for feedback failures; both constructor arguments are optional. The protected
 * constructor rebuilds instances during serialization, as Serializable exceptions require.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.Components.Feedback.Private
{
    [Serializable]
    internal class FeedbackException : Exception
    {
        public FeedbackException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected FeedbackException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
