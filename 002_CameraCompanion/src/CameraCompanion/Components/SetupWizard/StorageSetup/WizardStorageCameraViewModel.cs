/*
 * Presents one wizard camera as a selectable list item on the storage setup step, exposing its
 * name, assigned network share, tooltip text and a preview snapshot. The share-related properties
 * all read camera.ShareToInstall at the time they are read, so they reflect whatever share is
 * currently assigned. When the item is loaded, OnLoadedAsync fetches a snapshot through the
 * snapshot service and decodes it into a frozen bitmap. If that fetch throws one of the two caught
 * camera errors, a bundled placeholder image is shown instead.
 */
#region

using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard;
using CameraCompanion.Cameras.Snapshot;
using CameraCompanion.Devices.Storage;

#endregion

namespace CameraCompanion.Components.SetupWizard.StorageSetup
{
    public class WizardStorageCameraViewModel : SelectableItemViewModelBase, IWizardStorageCameraViewModel
    {
        /// <summary>
        /// Application-relative pack URI that SetFailedImage resolves through
        /// Application.GetResourceStream to get the placeholder picture.
        /// </summary>
        private const string DefaultCameraPath =
            "/CameraCompanion;Component/Themes/Light/Resources/Camera.png";

        private readonly WizardCamera camera;
        private readonly ISnapshotService snapshotService;

        public WizardStorageCameraViewModel(WizardCamera camera, ISnapshotService snapshotService)
        {
            // Only camera is checked here, and every property below dereferences it.
            Parameter.RequiresNotNull(camera);
            this.camera = camera;
            this.snapshotService = snapshotService;
        }

        public WizardCamera Camera
        {
            get { return this.camera; }
        }

        public string CameraName
        {
            get { return this.camera.Name; }
        }

        /// <summary>
        /// Falls back to a localized no-storage text when ShareToInstall is null.
        /// </summary>
        public string NetworkSharePath
        {
            get
            {
                if (this.NetworkShareInfo != null)
                {
                    return this.NetworkShareInfo.Path;
                }

                return Resources.WizardStorageCameraViewModel_NoStorage;
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when no share is assigned.
        /// </summary>
        public string UserName
        {
            get
            {
                if (this.NetworkShareInfo != null)
                {
                    return this.NetworkShareInfo.UserName;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Port 80 is treated as the default port and is left out of the text. Any other port is
        /// included, unless the camera has a LocalAddressInOriginalSite, in which case the
        /// default-port form is used anyway.
        /// </summary>
        public string ToolTip
        {
            get { return this.camera.Port != 80 ? this.ToolTipForNonDefaultPort() : this.ToolTipForDefaultPort(); }
        }

        /// <summary>
        /// The remove button is shown only while a share is assigned, which is the same null test
        /// used by NetworkSharePath and UserName.
        /// </summary>
        public Visibility RemoveButtonVisibility
        {
            get { return this.NetworkShareInfo != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        public NetworkShareInfo NetworkShareInfo
        {
            get
            {
                return this.camera.ShareToInstall;
            }
        }

        /// <summary>
        /// Stored through the base class property store under the key "Snapshot", and assigned only
        /// by SetImage.
        /// </summary>
        public ImageSource Snapshot
        {
            get { return this.Get<ImageSource>("Snapshot"); }
            private set { this.Set(value, "Snapshot"); }
        }

        public override async Task OnLoadedAsync()
        {
            await this.FetchSnapshotAsync();
        }

        /// <summary>
        /// CancellationToken.None means this fetch cannot be cancelled. VapixException and
        /// NotSupportedException lead to the placeholder image, and any other exception propagates
        /// out of OnLoadedAsync.
        /// </summary>
        private async Task FetchSnapshotAsync()
        {
            try
            {
                var snapshotStream = await
                    this.snapshotService.GetSnapshotAsync(
                    this.camera.Address,
                    this.camera.Port,
                    this.camera.Credentials,
                    this.camera.VideoSourceIndex,
                    this.camera.IsMultiplePortDevice,
                    System.Threading.CancellationToken.None);
                this.SetImage(snapshotStream);
            }
            catch (Telvonex.Vapix.VapixException)
            {
                this.SetFailedImage();
            }
            catch (NotSupportedException)
            {
                this.SetFailedImage();
            }
        }

        /// <summary>
        /// Freeze, called after EndInit, makes the bitmap read-only so it can be used from threads
        /// other than the one that built it.
        /// </summary>
        private void SetImage(Stream snapshotStream)
        {
            var imageSource = new BitmapImage();

            imageSource.BeginInit();
            imageSource.StreamSource = snapshotStream;
            imageSource.EndInit();
            imageSource.Freeze();

            this.Snapshot = imageSource;
        }

        /// <summary>
        /// When GetResourceStream returns null, Snapshot keeps its previous value.
        /// </summary>
        private void SetFailedImage()
        {
            var resourceUri =
                new Uri(DefaultCameraPath,
                    UriKind.Relative);
            StreamResourceInfo streamAccess = Application.GetResourceStream(resourceUri);
            if (streamAccess != null)
            {
                this.SetImage(streamAccess.Stream);
            }
        }

        private string ToolTipForDefaultPort()
        {
            // When the camera has a LocalAddressInOriginalSite, the generic RemoteAccessAddress
            // text is shown in place of the camera address.
            var camaddress = string.IsNullOrEmpty(this.camera.LocalAddressInOriginalSite) ? this.camera.Address : Resources.RemoteAccessAddress;

            // Multi-port and multi-view devices also show their video source as VideoSourceIndex +
            // 1, so index 0 is displayed as 1.
            if (this.camera.IsMultiplePortDevice || this.camera.IsMultipleViewDevice)
            {
                return Resources.AddCamera_CameraItemNoPortToolTip.FormatUI(camaddress, this.camera.SerialNumber, this.camera.ModelName, this.camera.VideoSourceIndex + 1);
            }

            return Resources.AddCamera_CameraItemNoPortNoSourceToolTip.FormatUI(camaddress, this.camera.SerialNumber, this.camera.ModelName);
        }

        private string ToolTipForNonDefaultPort()
        {
            // Cameras with a LocalAddressInOriginalSite never show a port, so they reuse the
            // default-port text.
            if (!string.IsNullOrEmpty(this.camera.LocalAddressInOriginalSite))
            {
                return this.ToolTipForDefaultPort();
            }

            // This follows the same source rule as the default-port text, with the port inserted
            // after the address.
            if (this.camera.IsMultiplePortDevice || this.camera.IsMultipleViewDevice)
            {
                return Resources.AddCamera_CameraItemToolTip.FormatUI(this.camera.Address, this.camera.Port, this.camera.SerialNumber, this.camera.ModelName, this.camera.VideoSourceIndex + 1);
            }

            return Resources.AddCamera_CameraItemNoSourceToolTip.FormatUI(this.camera.Address, this.camera.Port, this.camera.SerialNumber, this.camera.ModelName);
        }
    }
}
