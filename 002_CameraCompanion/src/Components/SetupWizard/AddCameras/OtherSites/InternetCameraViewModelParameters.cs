/*
 * Bundles the update callback, camera and site so the view-model factory used by
 * CamerasFromOtherSitesService can take a single argument. All three must be non-null at
 * construction.
 */
using System;
using Telvonex.Core.Contracts;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Components.SetupWizard.AddCameras.OtherSites
{
	public class InternetCameraViewModelParameters
	{
		public InternetCameraViewModelParameters(Action updateAction, InternetCamera camera, InternetSite site)
		{
			Parameter.RequiresNotNull(updateAction, nameof(updateAction));
			Parameter.RequiresNotNull(camera, nameof(camera));
			Parameter.RequiresNotNull(site, nameof(site));
			UpdateAction = updateAction;
			Camera = camera;
			Site = site;
		}

		public Action UpdateAction { get; private set; }
		public InternetCamera Camera { get; private set; }
		public InternetSite Site { get; private set; }
	}
}
