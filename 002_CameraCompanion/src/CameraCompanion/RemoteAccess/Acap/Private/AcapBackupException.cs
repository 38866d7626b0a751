/*
 * Exception for ACAP backup failures. Both arguments are optional, and the protected constructor
 * lets the exception be rebuilt during runtime serialization, matching [Serializable].
 */
using System;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    [Serializable]
    internal class AcapBackupException : Exception
    {
        public AcapBackupException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected AcapBackupException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
