// Stand-in for the maker's library Telvonex.Web: the error a request to the maker's web services ends in when its credentials are refused.
using System;

namespace Telvonex.Web
{
    public class InvalidCredentialsWebException : TelvonexWebException
    {
        public InvalidCredentialsWebException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
