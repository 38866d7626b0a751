/*
 * Backs one device entry on the tilt orientation page. When the view loads, it fetches a 320x240
 * snapshot from the device and turns it into a frozen bitmap, and the user's Ceiling, Wall or Desk
 * choice is reduced to a single TiltOrientation. The three visibility properties are derived from
 * the snapshot and a failure flag, so the progress indicator shows until the image arrives or the
 * fetch fails.
 */
namespace CameraCompanion.Components.SetupWizard.TiltOrientationSelection
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Cameras.Snapshot;
    using Telvonex.Dewarp;
    using CameraCompanion.SetupWizard;
    using CameraCompanion.SetupWizard.TiltOrientationSelection.Private;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using Telvonex.Vapix;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// Defines the <see cref="DeviceTiltOrientationViewModel" />.
    /// </summary>
    internal class DeviceTiltOrientationViewModel : ViewModelBase, IDeviceTiltOrientationViewModel
    {
        private const int FirstVideoSourceIndex = 0;
        private const bool IsMultiplePortDevice = true;

        private readonly ISnapshotService snapshotService;               
        /// <summary>
        /// Set only by the two catch blocks in OnLoadedAsync and never cleared, so once a fetch
        /// fails the failure view stays shown.
        /// </summary>
        private bool snapshotFailed;
        /// <summary>
        /// Passed straight to the snapshot service as the requested image size for this preview.
        /// </summary>
        private readonly Resolution snapshotResolution = new Resolution(320, 240);

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTiltOrientationViewModel" /> class.
        /// </summary>
        /// <param name="tiltOrientationDevice">The tiltOrientationDevice<see cref="TiltOrientationDevice" />.</param>
        /// <param name="snapshotService">The snapshotService<see cref="ISnapshotService" />.</param>
        public DeviceTiltOrientationViewModel(TiltOrientationDevice tiltOrientationDevice, ISnapshotService snapshotService)                        
        {
            this.TiltOrientationDevice = tiltOrientationDevice;
            this.snapshotService = snapshotService;
        }

        /// <summary>
        /// Gets the Snapshot
        /// </summary>
        public ImageSource Snapshot
        {
            get { return this.Get<ImageSource>(); }
            private set { this.Set(value); }
        }

        /// <summary>
        /// Gets the ProgressVisibility
        /// </summary>
        public Visibility ProgressVisibility
        {
            // Visible only while neither outcome has happened yet, so it hides on success and on a
            // caught failure alike.
            get { return this.snapshotFailed || this.Snapshot != null ? Visibility.Hidden : Visibility.Visible; }
        }

        /// <summary>
        /// Gets the SnapshotFailedVisibility
        /// </summary>
        public Visibility SnapshotFailedVisibility
        {
            get { return this.snapshotFailed ? Visibility.Visible : Visibility.Hidden; }
        }

        /// <summary>
        /// Gets the SnapshotVisibility
        /// </summary>
        public Visibility SnapshotVisibility
        {
            get { return this.Snapshot != null ? Visibility.Visible : Visibility.Hidden; }
        }

        /// <summary>
        /// The OnLoadedAsync
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        public override async Task OnLoadedAsync()
        {
            VapixDevice device = this.TiltOrientationDevice.Device;
            try
            {
                // Uses CancellationToken.None, so the load cannot be cancelled from here; the
                // returned stream becomes the bitmap's source.
                Stream imageData = await this.snapshotService.GetSnapshotAsync(device.Address, device.Port, device.Credentials, 0, true, CancellationToken.None, this.snapshotResolution, false);
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = imageData;
                image.EndInit();
                // Freezing after EndInit makes the loaded bitmap read-only, which lets WPF use it
                // from threads other than the one that created it.
                image.Freeze();
                this.Snapshot = image;
            }
            catch (VapixException e)
            {
                // Device errors are logged and shown as a failed snapshot rather than rethrown;
                // exceptions of any other type still propagate out of the load.
                Log.Warn("Failed to get image from {0}:{1}, {2}", (object)device.Address, (object)device.Port, (object)e);
                this.snapshotFailed = true;
            }
            catch (NotSupportedException e)
            {
                // BitmapImage raises NotSupportedException when the data cannot be decoded as an
                // image, so a bad payload ends in the same failed state.
                Log.Info("Invalid image format {0}", (object)e);
                this.snapshotFailed = true;
            }

            // Runs after both success and a caught failure, because the visibility properties have
            // no setters and refresh only through this blanket notification.
            this.NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Gets the TiltOrientationDevice
        /// </summary>
        public TiltOrientationDevice TiltOrientationDevice { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsCeilingSelected
        /// </summary>
        public bool IsCeilingSelected { get => this.Get<bool>();
            set
            {
                this.Set(value);
                // Notifies every property, not just this one, so TiltOrientation is recomputed. It
                // checks Ceiling, then Wall, then Desk, so with Wall and Desk both true the result
                // is Wall, and with none set it is NotApplicable.
                this.NotifyAllPropertiesChanged();
            } }

        /// <summary>
        /// Gets or sets a value indicating whether IsWallSelected
        /// </summary>
        public bool IsWallSelected { get => this.Get<bool>();
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            } }

        /// <summary>
        /// Gets or sets a value indicating whether IsDeskSelected
        /// </summary>
        public bool IsDeskSelected { get => this.Get<bool>();
            set
            {
                this.Set(value);
                this.NotifyAllPropertiesChanged();
            } }

        /// <summary>
        /// Gets the CameraNames
        /// </summary>
        public string CameraNames => string.Join(System.Environment.NewLine, this.TiltOrientationDevice.CameraNames);
        
        /// <summary>
        /// Gets the TiltOrientation
        /// </summary>
        public TiltOrientation TiltOrientation => this.IsCeilingSelected ? TiltOrientation.Ceiling : this.IsWallSelected ? TiltOrientation.Wall : this.IsDeskSelected ? TiltOrientation.Desk : TiltOrientation.NotApplicable;
    }
}
