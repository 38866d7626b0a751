/*
 * Signals a failure while producing a PDF and carries an optional message and inner exception.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer.Pdf
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class PdfException : Exception
    {
        public PdfException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Needed for deserialization, since the class is marked serializable.
        /// </summary>
        protected PdfException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
