/*
 * Synchronizes local site data with the remote site service using the stored token credentials.
 * The three async entry points share one AsyncLock, so only one runs at a time, and each returns
 * after logging when no credentials are stored. The full run syncs the site list, uploads sites
 * not yet on the service, syncs the current site when it is an internet site, and then refreshes
 * the local sites. The other two entry points run subsets of these steps and differ in how they
 * handle errors.
 */
namespace CameraCompanion.Sites.InternetSites.Private
{
	using System.Threading;
	using System.Threading.Tasks;
	using Telvonex.Core.Logging;
	using Telvonex.Core.Threading;
	using Telvonex.Web;
	using CameraCompanion.SignIn.OAuth;

	internal class InternetSiteSyncService : IInternetSiteSyncService
	{
		private readonly ISiteService siteService;
		private readonly ITokenCredentialsService tokenCredentialsService;
		private readonly IInternetSiteSettingService internetSiteSettingService;
		private readonly IInternetSiteListSyncService internetSiteListSyncService;
		private readonly IInternetCurrentSiteSyncService internetCurrentSiteSyncService;
		private readonly IUploadInternetSiteService uploadInternetSiteService;
		/// <summary>
		/// Holding this lock keeps the sync steps and the local version read-modify-write of one
		/// call from interleaving with another call.
		/// </summary>
		private readonly AsyncLock synchronizeAsyncLock = new AsyncLock();

		public InternetSiteSyncService(ISiteService siteService, ITokenCredentialsService tokenCredentialsService, IInternetSiteSettingService internetSiteSettingService,
			IInternetSiteListSyncService internetSiteListSyncService, IInternetCurrentSiteSyncService internetCurrentSiteSyncService, IUploadInternetSiteService uploadInternetSiteService)
		{
			this.siteService = siteService;
			this.tokenCredentialsService = tokenCredentialsService;
			this.internetSiteSettingService = internetSiteSettingService;
			this.internetSiteListSyncService = internetSiteListSyncService;
			this.internetCurrentSiteSyncService = internetCurrentSiteSyncService;
			this.uploadInternetSiteService = uploadInternetSiteService;
		}

		public async Task SynchronizeAsync(bool incrementLocalVersion, CancellationToken ct)
		{
			using (await this.synchronizeAsyncLock.LockAsync(ct))
			{
				// The version is bumped before the credential check, so it goes up even when no
				// sync follows.
				if (incrementLocalVersion)
				{
					this.IncrementLocalVersion();
				}

				Log.Info("Start synchronizing with solmeBex.");

				if (!this.tokenCredentialsService.HasCredentials)
				{
					Log.Info("No token credentials.");

					return;
				}

				try
				{
					var credentials = this.tokenCredentialsService.GetCredentials();

					// The site list is synced before the upload and the current-site step.
					// RefreshSites runs only if every earlier step completes without throwing.
					await this.internetSiteListSyncService.SynchronizeSiteListAsync(credentials, ct);
					await this.uploadInternetSiteService.UploadAllNonInternetSitesAsync(credentials, ct);

					var currentSite = this.siteService.CurrentSite;

					if (currentSite != null && currentSite.IsInternetSite)
					{
						await this.internetCurrentSiteSyncService.SynchronizeSiteAsync(credentials, ct);
					}

					this.siteService.RefreshSites();

					Log.Info("Finished synchronizing with solmeBex.");
				}
				catch (InvalidCredentialsWebException ex)
				{
					Log.Warn("The token credentials are invalid: {0}", ex);

					this.tokenCredentialsService.RemoveCredentials();
				}
				catch (TelvonexWebException ex)
				{
					Log.Warn("An error occurred with the request to SolmeBex. {0}", ex);
				}
			}
		}

		public async Task SynchronizeCurrentSiteAsync(bool incrementLocalVersion, CancellationToken ct)
		{
			using (await this.synchronizeAsyncLock.LockAsync(ct))
			{
				if (incrementLocalVersion)
				{
					this.IncrementLocalVersion();
				}

				Log.Info("Start synchronizing current site with solmeBex.");

				if (!this.tokenCredentialsService.HasCredentials)
				{
					Log.Info("No token credentials.");

					return;
				}

				try
				{
					var credentials = this.tokenCredentialsService.GetCredentials();
					var currentSite = this.siteService.CurrentSite;

					if (currentSite != null && currentSite.IsInternetSite)
					{
						await this.internetCurrentSiteSyncService.SynchronizeSiteAsync(credentials, ct);
					}

					this.siteService.RefreshSites();

					Log.Info("Finished synchronizing current site with solmeBex.");
				}
				catch (InvalidCredentialsWebException ex)
				{
					Log.Warn("The token credentials are invalid: {0}", ex);

					this.tokenCredentialsService.RemoveCredentials();

					// The caller sees the failure after the credentials are removed. Other
					// exceptions pass through uncaught.
					throw;
				}
			}
		}

		public async Task SynchronizeSiteListAsync(CancellationToken ct)
		{
			using (await this.synchronizeAsyncLock.LockAsync(ct))
			{
				Log.Info("Start synchronizing SiteList with solmeBex.");

				if (!this.tokenCredentialsService.HasCredentials)
				{
					Log.Info("No token credentials.");

					return;
				}

				// Nothing is caught here, so any exception from these steps reaches the caller and
				// RefreshSites is skipped. This method never increments the local version.
				var credentials = this.tokenCredentialsService.GetCredentials();

				await this.internetSiteListSyncService.SynchronizeSiteListAsync(credentials, ct);
				await this.uploadInternetSiteService.UploadAllNonInternetSitesAsync(credentials, ct);

				this.siteService.RefreshSites();

				Log.Info("Finished synchronizing SiteList with solmeBex.");
			}
		}

		public void SynchronizeCurrentSiteWithLocalInternetSettings()
		{
			// Delegates synchronously without taking synchronizeAsyncLock.
			this.internetCurrentSiteSyncService.SynchronizeSiteWithLocalInternetSettings();
		}

		private void IncrementLocalVersion()
		{
			// For example, a stored LocalVersion of 4 is written back as 5. When no site is
			// stored, nothing is written.
			var internetSite = this.internetSiteSettingService.GetInternetSite();

			if (internetSite != null)
			{
				internetSite.LocalVersion++;

				Log.Info("Increments local version to: {0}", internetSite.LocalVersion);

				this.internetSiteSettingService.SetInternetSite(internetSite);
			}
		}
	}
}
