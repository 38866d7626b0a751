/*
 * Exception for data streaming errors, with the usual constructors and a serialization constructor
 * for restoring it from serialized data.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private
{
    [Serializable]
    internal class DataStreamingException : Exception
    {
        public DataStreamingException()
        {
        }

        public DataStreamingException(string message) : base(message)
        {
        }

        public DataStreamingException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Formats the message with invariant culture, so "Bad length {0}" with argument 7 becomes
        /// "Bad length 7"; a malformed format string makes string.Format throw.
        /// </summary>
        public DataStreamingException(Exception innerException, string message, params object[] args)
                : base(string.Format(CultureInfo.InvariantCulture, message, args), innerException)
        {
        }

        protected DataStreamingException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }
}
