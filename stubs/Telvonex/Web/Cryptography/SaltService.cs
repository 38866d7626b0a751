// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Cryptography): asks the web services for their salt, which the
// Remote Access ACAP is given at its one-time setup. The service is not rebuilt: the salt is made once, at random, and kept in
// the web services' folder (Cryptography/Salt.json).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.WebService;

namespace Telvonex.Web.Cryptography
{
    public class Salt
    {
        public Salt(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public interface ISaltService
    {
        Task<Salt> GetSaltAsync(CancellationToken ct);
    }

    public class SaltService : ISaltService
    {
        private static readonly object Sync = new object();
        private readonly ITelvonexWebServiceHostsService hostsService;

        public SaltService(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<Salt> GetSaltAsync(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                var folder = WebServicesFolder.FromHosts(hostsService);
                var file = Path.Combine("Cryptography", "Salt.json");
                lock (Sync)
                {
                    var stored = folder.Read<StoredSalt>(file);
                    if (stored == null)
                    {
                        stored = new StoredSalt { Value = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)) };
                        folder.Write(file, stored);
                    }

                    return new Salt(stored.Value);
                }
            }, ct);
        }

        private class StoredSalt
        {
            public string Value { get; set; }
        }
    }
}
