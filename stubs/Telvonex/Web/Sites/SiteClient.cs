// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Sites): the client of the maker's internet-site service. The
// service is not rebuilt: each account's sites and their cameras are kept in the web services' folder (Sites/<account>/), so
// that what is uploaded is what is downloaded. A site's version starts at 1 and grows with each change; a change or removal
// that names another version than the stored one is refused, as the service refuses a change made on an old copy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.OAuth;
using Telvonex.Web.WebService;

namespace Telvonex.Web.Sites
{
    public interface ISiteClient
    {
        Task<IEnumerable<Site>> ListSitesAsync(TokenCredentials credentials, CancellationToken ct);

        Task<Site> GetSiteAsync(string siteId, TokenCredentials credentials, CancellationToken ct);

        Task<Site> AddSiteAsync(string name, IEnumerable<Camera> cameras, TokenCredentials credentials, CancellationToken ct);

        Task<int> ReplaceSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct);

        Task RemoveSiteAsync(string siteId, int version, TokenCredentials credentials, CancellationToken ct);
    }

    public class SiteClient : ISiteClient
    {
        private readonly ITelvonexWebServiceHostsService hostsService;

        public SiteClient(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<IEnumerable<Site>> ListSitesAsync(TokenCredentials credentials, CancellationToken ct)
        {
            return Request(credentials, ct, (folder, account) =>
                (IEnumerable<Site>)folder.List(AccountFolder(account)).Select(file => ToSite(folder.Read<StoredSite>(file))).ToList());
        }

        public Task<Site> GetSiteAsync(string siteId, TokenCredentials credentials, CancellationToken ct)
        {
            return Request(credentials, ct, (folder, account) => ToSite(Find(folder, account, siteId)));
        }

        public Task<Site> AddSiteAsync(string name, IEnumerable<Camera> cameras, TokenCredentials credentials, CancellationToken ct)
        {
            var cameraList = cameras.ToList();
            return Request(credentials, ct, (folder, account) =>
            {
                var site = new StoredSite { Id = Guid.NewGuid().ToString("N"), Version = 1, Name = name, Cameras = cameraList.Select(ToStored).ToList() };
                folder.Write(SiteFile(account, site.Id), site);
                return ToSite(site);
            });
        }

        public Task<int> ReplaceSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct)
        {
            var cameraList = site.Cameras.ToList();
            return Request(credentials, ct, (folder, account) =>
            {
                var stored = Find(folder, account, site.Id);
                RequireVersion(stored, site.Version);
                stored.Version++;
                stored.Name = site.Name;
                stored.Cameras = cameraList.Select(ToStored).ToList();
                folder.Write(SiteFile(account, stored.Id), stored);
                return stored.Version;
            });
        }

        public Task RemoveSiteAsync(string siteId, int version, TokenCredentials credentials, CancellationToken ct)
        {
            return Request(credentials, ct, (folder, account) =>
            {
                RequireVersion(Find(folder, account, siteId), version);
                folder.Delete(SiteFile(account, siteId));
                return true;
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

        private static StoredSite Find(WebServicesFolder folder, string account, string siteId)
        {
            var site = siteId == null ? null : folder.Read<StoredSite>(SiteFile(account, siteId));
            if (site == null)
            {
                throw new TelvonexWebException("No site " + siteId + " for this account.");
            }

            return site;
        }

        private static void RequireVersion(StoredSite site, int version)
        {
            if (site.Version != version)
            {
                throw new TelvonexWebException("Site " + site.Id + " is at version " + site.Version + ", not " + version + ".");
            }
        }

        private static string AccountFolder(string account)
        {
            return Path.Combine("Sites", Path.GetFileNameWithoutExtension(WebServicesFolder.FileName(account)));
        }

        private static string SiteFile(string account, string siteId)
        {
            return Path.Combine(AccountFolder(account), WebServicesFolder.FileName(siteId));
        }

        private static Site ToSite(StoredSite site)
        {
            return new Site(site.Id, site.Version, site.Name, site.Cameras.Select(c => new Camera(c.SerialNumber, c.Name, c.VideoSource, c.ManualAddress, c.ManualPort)
            {
                HostName = c.HostName,
                LocalAddress = Address(c.LocalAddress),
                LocalPort = c.LocalPort,
                ExternalAddress = Address(c.ExternalAddress),
                ExternalPort = c.ExternalPort
            }).ToList());
        }

        private static StoredCamera ToStored(Camera camera)
        {
            return new StoredCamera
            {
                SerialNumber = camera.SerialNumber,
                Name = camera.Name,
                VideoSource = camera.VideoSource,
                ManualAddress = camera.ManualAddress,
                ManualPort = camera.ManualPort,
                HostName = camera.HostName,
                LocalAddress = camera.LocalAddress?.ToString(),
                LocalPort = camera.LocalPort,
                ExternalAddress = camera.ExternalAddress?.ToString(),
                ExternalPort = camera.ExternalPort
            };
        }

        private static IPAddress Address(string address)
        {
            return address == null ? null : IPAddress.Parse(address);
        }

        private class StoredSite
        {
            public string Id { get; set; }
            public int Version { get; set; }
            public string Name { get; set; }
            public List<StoredCamera> Cameras { get; set; }
        }

        private class StoredCamera
        {
            public string SerialNumber { get; set; }
            public string Name { get; set; }
            public int VideoSource { get; set; }
            public string ManualAddress { get; set; }
            public int ManualPort { get; set; }
            public string HostName { get; set; }
            public string LocalAddress { get; set; }
            public int? LocalPort { get; set; }
            public string ExternalAddress { get; set; }
            public int? ExternalPort { get; set; }
        }
    }
}
