// Stand-in for the maker's library Telvonex.Vapix (Telvonex.Vapix.Maintenance): reads a device's server report through an HTTP request to its serverreport.cgi.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.Maintenance
{
    public interface IServerReportClient
    {
        /// <summary>The device's server report, as text.</summary>
        Task<string> GenerateServerReportAsync(VapixDevice device, CancellationToken ct);
    }

    /// <summary>
    /// The device answers serverreport.cgi (an administrator's request) with a text report of its state: its identity, its
    /// parameters, its user accounts and its applications.
    /// </summary>
    public class ServerReportClient : IServerReportClient
    {
        private const string Path = VapixHttp.CgiRoot + "serverreport.cgi";

        public Task<string> GenerateServerReportAsync(VapixDevice device, CancellationToken ct)
        {
            return VapixHttp.GetTextAsync(device, Path, new KeyValuePair<string, string>[0], ct);
        }
    }
}
