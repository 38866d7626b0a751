// Stand-in for the maker's library Telvonex.Vapix: the errors a Vapix request ends in.
using System;

namespace Telvonex.Vapix
{
    public class VapixException : Exception
    {
        public VapixException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    public class VapixProtocolException : VapixException
    {
        public VapixProtocolException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    public class InvalidCredentialsException : VapixException
    {
        public InvalidCredentialsException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        public InvalidCredentialsException(string message, string serialNumber, Exception innerException)
            : base(message, innerException)
        {
            SerialNumber = serialNumber;
        }

        /// <summary>The serial number of the device that refused the credentials, as its authentication realm names it; null when it does not.</summary>
        public string SerialNumber { get; private set; }
    }

    public class NoContactException : VapixException
    {
        public NoContactException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    public class DigestNotSupportedException : VapixException
    {
        public DigestNotSupportedException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
