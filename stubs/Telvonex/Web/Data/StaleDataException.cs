// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Data): the remote storage refused data saved on another version
// than the stored one (it was changed since it was read).
using System;

namespace Telvonex.Web.Data
{
    public class StaleDataException : TelvonexWebException
    {
        public StaleDataException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
