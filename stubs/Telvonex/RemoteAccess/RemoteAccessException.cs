// Stand-in for the maker's library Telvonex.RemoteAccess: the failure of a remote access operation (the remote access
// service or a camera could not be reached or refused).
using System;

namespace Telvonex.RemoteAccess
{
    public class RemoteAccessException : Exception
    {
        public RemoteAccessException(string message)
            : base(message)
        {
        }

        public RemoteAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
