/*
 * View-model for one camera from another internet site, shown in the add-cameras list. It exposes
 * the wrapped camera's name, serial, addresses and video source together with its site. Setting
 * IsChecked stores the value and then calls the update callback supplied by the creator, so the
 * owning list can react to the selection.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Components.SetupWizard.AddCameras.OtherSites
{
	public class InternetCameraViewModel : ViewModelBase, IInternetCameraViewModel
	{
		private readonly InternetCamera camera;
		private readonly Action updateAction;

		public InternetCameraViewModel(InternetCameraViewModelParameters parameters)
		{
			Parameter.RequiresNotNull(parameters, nameof(parameters));
			this.camera = parameters.Camera;
			this.updateAction = parameters.UpdateAction;
			this.Site = parameters.Site;
		}

		public bool IsChecked
		{
			get { return Get<bool>(); }
			set
			{
				Set(value);
				this.updateAction();
			}
		}

		public string ToolTip
		{
			get { return Resources.InternetCameraViewModel_ToolTip.FormatUI(Name, camera.SerialNumber, SiteName); }
		}

		public InternetSite Site { get; private set; }

		public string SiteName
		{
			get { return Site.Name; }
		}

		public string ExternalAddress
		{
			get { return this.camera.ExternalAddress.ToString(); }
		}

		public string HostName
		{
			get { return this.camera.HostName; }
		}

		public string Name
		{
			get { return this.camera.Name; }
		}

		public InternetCamera Camera
		{
			get { return camera; }
		}

		public int ExternalPort
		{
			get
			{
				var externalPort = this.camera.ExternalPort;
				// A missing external port is reported as 0.
				if (externalPort == null)
				{
					return 0;
				}
				return externalPort ?? default(int);
			}
		}

		public string Serial
		{
			get { return camera.SerialNumber; }
		}

		public int VideoSourceIndex
		{
			get
			{
				return this.camera.VideoSource;
			}
		}

		#region IFilterable implementation

		public object[] GetFilterableObjects()
		{
			// Text filtering in the listing matches on site name, camera name and serial.
			return new object[] { Site.Name, this.camera.Name, this.Serial };
		}

		#endregion

		#region IEquatable<IInternetCameraViewModel> implementation

		public bool Equals(IInternetCameraViewModel other)
		{
			if (other == null)
			{
				return false;
			}

			var siteIdThis = this.Site?.Id;
			var siteIdOther = other.Site?.Id;

			// Two view-models are equal when their serials and video source indexes match and
			// their site ids are equal, where two missing sites count as equal. The serial is
			// compared with ordinal, case-sensitive String.Equals.
			return Serial.Equals(other.Serial) && VideoSourceIndex.Equals(other.VideoSourceIndex) && string.Equals(siteIdThis, siteIdOther);
		}

		#endregion
	}
}
