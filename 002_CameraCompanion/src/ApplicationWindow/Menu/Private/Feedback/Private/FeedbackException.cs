/*
 * Exception type for feedback failures; both constructor arguments are optional, and the
 * protected-style serialization constructor lets it be rebuilt on deserialization.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    sealed class FeedbackException : Exception
    {
        public FeedbackException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        FeedbackException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
