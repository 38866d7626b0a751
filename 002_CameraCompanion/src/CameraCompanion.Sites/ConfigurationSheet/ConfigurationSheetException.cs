/*
 * Internal exception for configuration sheet errors, marked serializable.
 */
namespace CameraCompanion.Sites.ConfigurationSheet
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exception class for exceptions in the <see cref="ConfigurationSheet"/> code.
    /// </summary>
    [Serializable]
    internal class ConfigurationSheetException : Exception
    {
        /// <summary>
        /// Both arguments default to null, so it can be thrown with no text, a message alone, or a
        /// message and cause.
        /// </summary>
        public ConfigurationSheetException(string message = null, Exception innerException = null) : base(message, innerException)
        {            
        }
        
        /// <summary>
        /// Serialization constructor that rebuilds the exception from stored data.
        /// </summary>
        protected ConfigurationSheetException(SerializationInfo info, StreamingContext context) : base(info, context)
        {            
        }
    }
}
