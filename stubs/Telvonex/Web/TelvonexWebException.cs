// Stand-in for the maker's library Telvonex.Web: the error a request to the maker's web services ends in.
using System;

namespace Telvonex.Web
{
    public class TelvonexWebException : Exception
    {
        public TelvonexWebException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
