// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.WebService): the addresses of the maker's web services, which the program supplies.
using System;
using System.Collections.Generic;

namespace Telvonex.Web.WebService
{
    public interface ITelvonexWebServiceHostsService
    {
        IEnumerable<TelvonexWebServiceHost> GetTelvonexWebServiceHosts();
    }

    public class TelvonexWebServiceHost
    {
        public TelvonexWebServiceHost(Uri host)
        {
            Host = host;
        }

        public Uri Host { get; private set; }
    }
}
