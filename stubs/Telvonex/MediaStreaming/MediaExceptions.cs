// Stand-in for the maker's library Telvonex.MediaStreaming: the errors a media stream ends with.
using System;

namespace Telvonex.MediaStreaming
{
    public class MediaException : Exception
    {
        public MediaException(string message) : base(message)
        {
        }

        public MediaException(string message, Exception inner) : base(message, inner)
        {
        }

        public MediaException(string format, params object[] args)
            : base(string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args))
        {
        }
    }

    // The server answered what the client cannot use (a refused request, an unreadable stream).
    public class MediaRuntimeException : MediaException
    {
        public MediaRuntimeException(string message) : base(message)
        {
        }

        public MediaRuntimeException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    // The media server cannot be reached, or stopped answering.
    public class NoContactException : MediaException
    {
        public NoContactException(string message) : base(message)
        {
        }

        public NoContactException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    // The media server refused the credentials.
    public class UnauthorizedMediaAccessException : MediaException
    {
        public UnauthorizedMediaAccessException(string message) : base(message)
        {
        }
    }
}
