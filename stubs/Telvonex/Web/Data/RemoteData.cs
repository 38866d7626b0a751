// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Data): the data an account keeps in the maker's remote storage,
// as named values, with the storage version it was read at (none when nothing is stored yet).
using System;
using System.Collections.Generic;

namespace Telvonex.Web.Data
{
    public class RemoteData
    {
        public RemoteData(IDictionary<string, string> values, int? version)
        {
            Values = new Dictionary<string, string>(values ?? new Dictionary<string, string>(), StringComparer.Ordinal);
            Version = version;
        }

        public IDictionary<string, string> Values { get; private set; }

        public int? Version { get; private set; }
    }
}
