/*
 * Reads the setting's list of web-service host strings on each call and turns each string into a
 * host entry for the library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Web.WebService;

namespace CameraCompanion.RemoteAccess.Private.TelvonexWebHostAddresses
{
    /// <summary>
    /// Hands the maker's web-service library the addresses of its web services, from the application setting
    /// TelvonexWebServices.
    /// </summary>
    internal class TelvonexWebServiceHostsService : ITelvonexWebServiceHostsService
    {
        private readonly ITelvonexWebServicesSetting telvonexWebServicesSetting;

        public TelvonexWebServiceHostsService(ITelvonexWebServicesSetting telvonexWebServicesSetting)
        {
            this.telvonexWebServicesSetting = telvonexWebServicesSetting;
        }

        public IEnumerable<TelvonexWebServiceHost> GetTelvonexWebServiceHosts()
        {
            // new Uri throws UriFormatException on a malformed entry, and ToList makes that happen
            // here rather than later, when the caller enumerates.
            return telvonexWebServicesSetting.Value.TelvonexWebServiceHosts.List
                .Select(host => new TelvonexWebServiceHost(new Uri(host)))
                .ToList();
        }
    }
}
