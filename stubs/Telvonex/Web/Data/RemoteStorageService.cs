// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Data): the client of the maker's remote storage, where an account
// keeps its data. The service is not rebuilt: each account's data is kept in the web services' folder (Data/<account>.json).
// Its version starts at 1 with the first save and grows with each save; a save that names another version than the stored
// one (or a version when nothing is stored, or none when something is) is refused, as the service refuses data saved on an
// old copy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.OAuth;
using Telvonex.Web.WebService;

namespace Telvonex.Web.Data
{
    public interface IRemoteStorageService
    {
        Task<RemoteData> GetDataAsync(TokenCredentials credentials, CancellationToken ct);

        Task<int> SaveDataAsync(RemoteData data, TokenCredentials credentials, CancellationToken ct);
    }

    public class RemoteStorageService : IRemoteStorageService
    {
        private static readonly object SaveLock = new object();

        private readonly ITelvonexWebServiceHostsService hostsService;

        public RemoteStorageService(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<RemoteData> GetDataAsync(TokenCredentials credentials, CancellationToken ct)
        {
            return Request(credentials, ct, (folder, account) =>
            {
                var stored = folder.Read<StoredData>(DataFile(account));
                return stored == null ? new RemoteData(null, null) : new RemoteData(stored.Values, stored.Version);
            });
        }

        public Task<int> SaveDataAsync(RemoteData data, TokenCredentials credentials, CancellationToken ct)
        {
            var values = new Dictionary<string, string>(data.Values);
            var version = data.Version;
            return Request(credentials, ct, (folder, account) =>
            {
                lock (SaveLock)
                {
                    var stored = folder.Read<StoredData>(DataFile(account));
                    var storedVersion = stored == null ? (int?)null : stored.Version;
                    if (storedVersion != version)
                    {
                        throw new StaleDataException("The stored data is at version " + (storedVersion?.ToString() ?? "none") +
                                                     ", not " + (version?.ToString() ?? "none") + ".");
                    }

                    var saved = new StoredData { Version = (storedVersion ?? 0) + 1, Values = values };
                    folder.Write(DataFile(account), saved);
                    return saved.Version;
                }
            });
        }

        private Task<T> Request<T>(TokenCredentials credentials, CancellationToken ct, Func<WebServicesFolder, string, T> request)
        {
            return Task.Run(() =>
            {
                var folder = WebServicesFolder.FromHosts(hostsService);
                var account = folder.Authenticate(credentials);
                return request(folder, account.Email);
            }, ct);
        }

        private static string DataFile(string account)
        {
            return Path.Combine("Data", WebServicesFolder.FileName(account));
        }

        private class StoredData
        {
            public int Version { get; set; }
            public Dictionary<string, string> Values { get; set; }
        }
    }
}
