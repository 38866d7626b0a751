/*
 * Serializable exception with an optional message and inner exception; the protected constructor
 * rebuilds an instance from serialized data.
 */
using System;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    [Serializable]
    internal class AcapFileException : Exception
    {
        public AcapFileException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected AcapFileException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
