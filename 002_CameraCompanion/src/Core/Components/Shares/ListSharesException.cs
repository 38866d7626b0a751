using System;

namespace Core.Components.Shares
{
    /// <summary>
    /// The shares of a host could not be listed.
    /// </summary>
    public class ListSharesException : Exception
    {
        public ListSharesException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The host that should list its shares did not answer.
    /// </summary>
    public class NoContactException : ListSharesException
    {
        public NoContactException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The host refused the user name and password.
    /// </summary>
    public class CredentialsException : ListSharesException
    {
        public CredentialsException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
