/*
 * Exception carrying an optional message and inner exception, both of which default to null.
 */
using System;
using System.Runtime.Serialization;

namespace CameraCompanion.RemoteAccess.Acap.Private
{
    [Serializable]
    internal class RemoteAccessUpgradeException : Exception
    {
        public RemoteAccessUpgradeException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that lets the Serializable exception be rebuilt from
        /// SerializationInfo.
        /// </summary>
        protected RemoteAccessUpgradeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
