/*
 * Builds the list of cameras from other internet sites that the add-cameras step can offer.
 * GenerateFilteredCameraList drops the current site when logged in and hands the rest to
 * FilterAndCreateCameras. That method skips cameras already present among the discovered items and
 * wraps each remaining one in a view-model through the injected factory. Finally, when logged in,
 * cameras already stored for the current site are removed. The same update callback is given to
 * every view-model created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Settings;
using CameraCompanion.Sites;

namespace CameraCompanion.Components.SetupWizard.AddCameras.OtherSites
{
	public class CamerasFromOtherSitesService : ICamerasFromOtherSitesService
	{
		private readonly ISiteService siteService;
		private readonly IApplicationSiteSettingsRepository applicationSiteSettingsRepository;
		private readonly ICameraService cameraService;
		private readonly Func<InternetCameraViewModelParameters, IInternetCameraViewModel> provider;

		public CamerasFromOtherSitesService(ISiteService siteService, IApplicationSiteSettingsRepository applicationSiteSettingsRepository,
			ICameraService cameraService, Func<InternetCameraViewModelParameters, IInternetCameraViewModel> cameraProvider)
		{
			this.siteService = siteService;
			this.applicationSiteSettingsRepository = applicationSiteSettingsRepository;
			this.cameraService = cameraService;
			this.provider = cameraProvider;
		}

		public IEnumerable<IInternetCameraViewModel> GenerateFilteredCameraList(
			IEnumerable<InternetSite> internetSites, ICameraCollection discoveredCameras, Action updateAction)
		{
			Parameter.RequiresNotNull(internetSites, nameof(internetSites));
			Parameter.RequiresNotNull(discoveredCameras, nameof(discoveredCameras));
			Parameter.RequiresNotNull(updateAction, nameof(updateAction));

			// Copies the input once so the filtering below does not enumerate the caller's
			// sequence again.
			internetSites = internetSites.ToList();

			var modifiedSites = internetSites;
			// When logged in, the current site's own cameras are not offered as coming from
			// another site. Names are compared with case-sensitive ordinal equality.
			if (cameraService.IsLoggedIn)
			{
				var currentSiteName = siteService.CurrentSite.Name;
				modifiedSites = internetSites.Where(site => site.Name.Equals(currentSiteName) == false).ToList();
			}

			var internetCameras = FilterAndCreateCameras(modifiedSites, discoveredCameras, updateAction);
			if (cameraService.IsLoggedIn)
			{
				var camerasInCurrentSite = this.applicationSiteSettingsRepository.GetCamerasForSite(this.siteService.CurrentSite.Id);
				// A camera counts as stored for the current site when a stored serial number
				// matches it ignoring case and the video source index is equal. Such cameras are
				// removed from the result.
				internetCameras = internetCameras.Where(internetCamera => !IsCameraInCurrentSite(camerasInCurrentSite, internetCamera)).ToList();
			}
			
			return internetCameras;
		}

		private static bool IsCameraInCurrentSite(IEnumerable<StoredCamera> camerasInCurrentSite, IInternetCameraViewModel internetCamera)
		{
			return camerasInCurrentSite.Contains(
				camera => camera.SerialNumber.Equals(internetCamera.Serial, StringComparison.OrdinalIgnoreCase)
					&& camera.VideoSourceIndex.Equals(internetCamera.VideoSourceIndex));
		}
		
		private IEnumerable<IInternetCameraViewModel> FilterAndCreateCameras(IEnumerable<InternetSite> sites,
			ICameraCollection discoveredCameras, Action updateAction)
		{
			// Three lazy views of the discovered items: ones already tied to internet camera info,
			// plain camera items without it, and password items that have a serial number. The
			// null-serial filter keeps IsPasswordItem from calling Equals on null. All three are
			// re-evaluated for each site camera tested.
			var discoveredInternetItems = discoveredCameras.Where(item => item.InternetCameraInfo != null);
			var discoveredCameraItems = discoveredCameras.GetCameraItems().Where(item => item.InternetCameraInfo == null);
			var discoveredPasswordItems = discoveredCameras.GetPasswordItems().Where(item => item.SerialNumber != null);
			var filteredCameras = new List<IInternetCameraViewModel>();
			foreach (var site in sites)
			{
				var internetCameras = site
					.Cameras
					.Where(
						camera =>
							!IsPasswordItem(discoveredPasswordItems, camera) && !IsDiscoveredItem(discoveredCameraItems, camera) &&
									 !IsDiscoveredInternetItem(discoveredInternetItems, camera));

				// Each remaining camera becomes a view-model carrying the update callback, the
				// camera and its site.
				filteredCameras.AddRange(internetCameras
					.Select
					(
						internetCamera =>
							this.provider.Invoke(new InternetCameraViewModelParameters(updateAction, internetCamera, site))
					));
			}

			return filteredCameras;
		}

		private static bool IsDiscoveredInternetItem(IEnumerable<IItemViewModel> discoveredItems, InternetCamera camera)
		{
			// A discovered internet item matches when its port is set and equals the camera's
			// external port, its address equals either the host name or the external address text,
			// and its video source index matches.
			return discoveredItems.Any(item =>
													item.Port == camera.ExternalPort
													&& item.Port != null
													&& (item.Address == camera.HostName
															|| item.Address == camera.ExternalAddress.ToString()) && item.InternetCameraInfo != null
													&& item.InternetCameraInfo.VideoSourceIndex == camera.VideoSource);
		}

		private static bool IsPasswordItem(IEnumerable<IPasswordItemViewModel> discoveredPasswordItems, InternetCamera camera)
		{
			return discoveredPasswordItems.Contains(item => item.SerialNumber.Equals(camera.SerialNumber, StringComparison.OrdinalIgnoreCase));
		}

		private static bool IsDiscoveredItem(IEnumerable<ICameraItemViewModel> discoveredCameraItems, InternetCamera camera)
		{
			return discoveredCameraItems.Contains(item => item.SerialNumber.Equals(camera.SerialNumber, StringComparison.OrdinalIgnoreCase));
		}
	}
}
