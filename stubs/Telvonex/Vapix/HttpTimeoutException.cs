// Stand-in for the maker's library Telvonex.Vapix: the error of a request that the device did not answer in time.
using System;

namespace Telvonex.Vapix
{
    /// <summary>The device took the connection but did not answer within the request's time; a kind of no contact.</summary>
    public class HttpTimeoutException : NoContactException
    {
        public HttpTimeoutException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
