/*
 * Talks to the remote site service through ISiteClient, converting local Site and StoredCamera
 * objects into Telvonex.Web.Sites types and back. Adding a site first lists the remote sites and
 * refuses a name that is already taken. Replacing a site first fetches the remote copy through
 * GetSiteAsync, so each camera can be matched by serial number before upload. A missing local
 * version number is sent as 0.
 */
using Telvonex.Web.Sites;

namespace CameraCompanion.Sites.InternetSites.Private
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Telvonex.Core.Contracts;
	using Telvonex.Core.Logging;
	using Telvonex.Web;
	using Telvonex.Web.OAuth;
	using CameraCompanion.Cameras;
	using CameraCompanion.RemoteAccess;

	internal class InternetSiteService : IInternetSiteService, IAddInternetSiteService
	{
		private readonly ISiteClient siteClient;
		/// <summary>
		/// Supplies the domain suffix that the two-argument ConvertToTelvonexWebCamera uses to
		/// decide whether a camera address is swapped for the remote manual address.
		/// </summary>
		private readonly IRemoteAccessTopLevelDomainNameSetting domainNameSetting;

		public InternetSiteService(ISiteClient siteClient, IRemoteAccessTopLevelDomainNameSetting domainNameSetting)
		{
			this.siteClient = siteClient;
			this.domainNameSetting = domainNameSetting;
		}

		public async Task<AddedInternetSite> AddSiteAsync(
			Site site,
			IEnumerable<StoredCamera> cameras,
			TokenCredentials credentials,
			CancellationToken ct)
		{
			Parameter.RequiresNotNull(site);
			Parameter.RequiresNotNull(cameras);
			Parameter.RequiresNotNull(credentials);

			var sites = await this.siteClient.ListSitesAsync(credentials, ct);

			// On a name clash the exception carries the whole remote list, not only the matching
			// site, with each entry mapped as in ListSitesAsync.
			if (sites.Contains(s => s.Name.Equals(site.Name)))
			{
				var existingSites = sites.Select(s => new Site(s.Name, System.Guid.Empty, s.Id, s.Version));
			
				throw new ExistingSiteException(existingSites);
			}

			// There is no remote copy to consult here, so each camera is uploaded with its own
			// address and port and no address substitution happens.
			var telvonexSites = await this.siteClient.AddSiteAsync(site.Name, cameras.Select(ConvertToTelvonexWebCamera), credentials, ct);

			return new AddedInternetSite(telvonexSites.Id, telvonexSites.Version);
		}

		public async Task<int> ReplaceSiteAsync(
			Site site,
			IEnumerable<StoredCamera> cameras,
			TokenCredentials credentials,
			CancellationToken ct)
		{
			Parameter.RequiresNotNull(site);
			Parameter.RequiresNotNull(cameras);
			Parameter.RequiresNotNull(credentials);

			var internetSite = await GetSiteAsync(site, credentials, ct);

			// A stored camera with no remote match by serial number gets null and keeps its own
			// address. The client's integer result is returned unchanged.
			var webSite = new Telvonex.Web.Sites.Site(
				siteId: site.InternetId,
				version: site.InternetVersion ?? 0,
				name: site.Name,
				cameras: cameras.Select(storedCamera => ConvertToTelvonexWebCamera(storedCamera, internetSite.Cameras.FirstOrDefault(internetCamera => internetCamera.SerialNumber == storedCamera.SerialNumber))).ToList());

			return await this.siteClient.ReplaceSiteAsync(webSite, credentials, ct);
		}

		public Task RemoveSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct)
		{
			Parameter.RequiresNotNull(site);
			Parameter.RequiresNotNull(credentials);

			return this.siteClient.RemoveSiteAsync(site.InternetId, site.InternetVersion ?? 0, credentials, ct);
		}

		public async Task<InternetSite> GetSiteAsync(Site site, TokenCredentials credentials, CancellationToken ct)
		{
			Parameter.RequiresNotNull(site);
			Parameter.RequiresNotNull(credentials);

			var webSite = await this.siteClient.GetSiteAsync(site.InternetId, credentials, ct);

			var cameras = webSite.Cameras.Select(c => new InternetCamera(
				serialNumber: c.SerialNumber,
				name: c.Name,
				videoSource: c.VideoSource,
				manualAddress: c.ManualAddress,
				manualPort: c.ManualPort,
				hostName: c.HostName,
				localAddress: c.LocalAddress,
				localPort: c.LocalPort,
				externalAddress: c.ExternalAddress,
				externalPort: c.ExternalPort));

			// Both version and localVersion take the remote version, so the two start out equal.
			return new InternetSite(
				id: webSite.Id,
				version: webSite.Version,
				localVersion: webSite.Version,
				name: webSite.Name,
				cameras: cameras);
		}

		public async Task<IEnumerable<Site>> ListSitesAsync(TokenCredentials credentials, CancellationToken ct)
		{
			Parameter.RequiresNotNull(credentials, nameof(credentials));

			var sites = await this.siteClient.ListSitesAsync(credentials, ct);

			return sites.Select(s => new Site(s.Name, System.Guid.Empty, s.Id, s.Version));
		}

		private Telvonex.Web.Sites.Camera ConvertToTelvonexWebCamera(StoredCamera camera)
		{
			Log.Info("Uploading manual address: {0}", camera.Address);
		
			return new Telvonex.Web.Sites.Camera(camera.SerialNumber, camera.Name, camera.VideoSourceIndex, camera.Address, camera.Port);
		}

		/// <summary>
		/// Keeps the stored address unless a remote match exists and the stored address ends with
		/// the configured suffix, compared ignoring case. In that case the remote manual address is
		/// uploaded instead. The port is always the stored camera's port, even when the address is
		/// replaced.
		/// </summary>
		private Telvonex.Web.Sites.Camera ConvertToTelvonexWebCamera(StoredCamera camera, InternetCamera internetCamera)
		{
			string address = camera.Address;

			if (internetCamera != null && camera.Address.EndsWith(this.domainNameSetting.Value, System.StringComparison.OrdinalIgnoreCase)) //It's a my webb else should be a manual address
			{
				address = internetCamera.ManualAddress;
			}

			Log.Info("Uploading manual address: {0}", address);

			return new Telvonex.Web.Sites.Camera(camera.SerialNumber, camera.Name, camera.VideoSourceIndex, address, camera.Port);
		}
	}
}
