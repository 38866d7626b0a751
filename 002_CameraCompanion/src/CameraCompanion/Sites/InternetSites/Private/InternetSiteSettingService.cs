/*
 * Keeps internet site data in application settings in two places: a single current site in one
 * setting value, and a list of sites written through the site settings repository. Each getter and
 * setter copies between the InternetSite or StoredInternetSite objects and their serializable
 * forms, mapping camera fields in both directions.
 */
namespace CameraCompanion.Sites.InternetSites.Private
{
	using System.Collections.Generic;
	using System.Linq;
	using Telvonex.Core.Contracts;
	using CameraCompanion.Settings;
	using global::Common.Settings;

	internal class InternetSiteSettingService : IInternetSiteSettingService
	{
		private readonly IApplicationSiteSettingsRepository applicationSiteSettingsRepository;
		private readonly IInternetSiteSetting internetSiteSetting;

		public InternetSiteSettingService(IApplicationSiteSettingsRepository applicationSiteSettingsRepository, IInternetSiteSetting internetSiteSetting)
		{
			this.applicationSiteSettingsRepository = applicationSiteSettingsRepository;
			this.internetSiteSetting = internetSiteSetting;
		}

		public InternetSite GetInternetSite()
		{
			// With nothing stored, callers get null rather than an empty site, and
			// IncrementLocalVersion in the sync service skips its update on null.
			if (this.internetSiteSetting.Value == null)
			{
				return null;
			}

			var internetSiteSerializable = this.internetSiteSetting.Value;

			// The camera list is materialized once here through ToList rather than left as a
			// deferred query over the stored list.
			return new InternetSite(
				id: internetSiteSerializable.Id,
				version: internetSiteSerializable.Version,
				localVersion: internetSiteSerializable.LocalVersion,
				name: internetSiteSerializable.Name,
				cameras: ConvertToInternetCamera(internetSiteSerializable.Cameras.List));
		}

		public IEnumerable<StoredInternetSite> GetInternetSites()
		{
			return this.applicationSiteSettingsRepository.GetAllInternetSites();
		}

		public void SetInternetSite(InternetSite internetSite)
		{
			Parameter.RequiresNotNull(internetSite);

			// Replaces the whole stored value, so every field, LocalVersion included, comes from
			// the argument.
			this.internetSiteSetting.Value = new InternetSiteSerializable
			{
				Id = internetSite.Id, 
				Name = internetSite.Name, 
				Version = internetSite.Version,
				LocalVersion = internetSite.LocalVersion,
				Cameras = ConvertToInternetCameraSerializable(internetSite.Cameras)
			};
		}

		public void SetInternetSites(IEnumerable<StoredInternetSite> storedInternetSites)
		{
			Parameter.RequiresNotNull(storedInternetSites);
			// An empty sequence is rejected, so this method cannot clear the stored list.
			Parameter.Requires(storedInternetSites.Any());

			this.applicationSiteSettingsRepository.WriteInternetSites(
				storedInternetSites.Select(site => 
					new InternetSiteSerializableData(
						siteId: site.SiteId, 
						internetSiteSerializable: new InternetSiteSerializable
						{
							Id = site.Id,
							Name = site.Name,
							Version = site.Version,
							LocalVersion = site.LocalVersion,
							Cameras = ConvertToInternetCameraSerializable(site.Cameras)
						})));
		}

		private static SerializableList<InternetCameraSerializable> ConvertToInternetCameraSerializable(IEnumerable<InternetCamera> cameras)
		{
			// The camera's VideoSource is stored as VideoSourceIndex. For the reverse direction,
			// ConvertToInternetCamera passes each stored object straight to the InternetCamera
			// constructor.
			return new SerializableList<InternetCameraSerializable>(cameras.Select(c => new InternetCameraSerializable
			{
				SerialNumber = c.SerialNumber,
				VideoSourceIndex = c.VideoSource,
				Name = c.Name,
				HostName = c.HostName,
				LocalAddress = c.LocalAddress,
				LocalPort = c.LocalPort,
				ExternalAddress = c.ExternalAddress,
				ExternalPort = c.ExternalPort,
				ManualAddress = c.ManualAddress,
				ManualPort = c.ManualPort,
			}));
		}

		private static IEnumerable<InternetCamera> ConvertToInternetCamera(IEnumerable<InternetCameraSerializable> camerasToConvert)
		{
			return camerasToConvert.Select(camera => 
				new InternetCamera(camera)).ToList();
		}
	}
}
