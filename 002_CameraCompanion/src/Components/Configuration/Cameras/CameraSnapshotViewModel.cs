/*
 * Keeps a camera card's configuration status and, each time Update reports the status Ok, fetches
 * a fresh snapshot through the snapshot service and publishes it as a frozen image. Update does
 * not wait for the load, so Snapshot changes later, when the camera answers. A Vapix error or an
 * image format WPF cannot decode is only logged, and the card keeps its previous image.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Snapshot;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The snapshot on a camera's card: taken from the camera each time its configuration is read and it answers.
    /// </summary>
    internal class CameraSnapshotViewModel : ViewModelBase, ICameraSnapshotViewModel
    {
        private readonly Camera camera;
        private readonly ISnapshotService snapshotService;

        public CameraSnapshotViewModel(Camera camera, ISnapshotService snapshotService)
        {
            this.camera = camera;
            this.snapshotService = snapshotService;
        }

        public ImageSource Snapshot
        {
            get { return Get<ImageSource>(); }
            private set { Set(value); }
        }

        public ConfigurationStatus ConfigurationStatus
        {
            get { return Get<ConfigurationStatus>(); }
            private set { Set(value); }
        }

        public void Update(CameraConfiguration cameraConfiguration)
        {
            // The status is stored before the check, so the card shows every status, including
            // failures for which no snapshot is fetched.
            ConfigurationStatus = cameraConfiguration.Status;
            if (cameraConfiguration.Status == ConfigurationStatus.Ok)
            {
                LoadSnapshotAsync(cameraConfiguration.IsMultiplePortDevice).FailOnFaulted();
            }
        }

        private async Task LoadSnapshotAsync(bool isMultiplePortDevice)
        {
            try
            {
                // Nothing can cancel this request. The video source index picks which of the
                // device's sources is captured.
                var snapshot = await snapshotService.GetSnapshotAsync(
                    camera.Address, camera.Port, camera.Credentials, camera.VideoSourceIndex, isMultiplePortDevice, CancellationToken.None);
                Snapshot = ToImage(snapshot);
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to get the snapshot of {0}: {1}", camera, exception);
            }
            catch (NotSupportedException exception)
            {
                // BitmapImage throws NotSupportedException from EndInit when no decoder matches
                // the data, and this catch turns that into a log line.
                Log.Info("Invalid image format from {0}: {1}", camera, exception);
            }
        }

        private static ImageSource ToImage(Stream snapshot)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = snapshot;
            // OnLoad reads the whole stream during EndInit, so the image no longer needs the
            // stream afterwards. Freezing makes it read-only and usable from any thread.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
