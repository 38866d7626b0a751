/*
 * Represents one camera video source as a selectable, filterable item in the add-cameras step. The
 * constructor copies the discovery parameters, derives the display name and registers a validator
 * that rejects a blank name. When the view loads, OnLoadedAsync runs FetchSnapshotAsync on a
 * thread-pool task. That fetch proceeds only from SnapshotNotLoaded, moves Status to Working, and
 * then ends in Ok with a frozen bitmap or in Error with the no-snapshot flag set. ToolTip asks the
 * remote access service on every read whether the real address and port may be shown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using Telvonex.Vapix;
using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;
using CameraCompanion.Properties;
using CameraCompanion.RemoteAccess;
using CameraCompanion.Cameras.Snapshot;
using CameraCompanion.Cameras.AddCameras;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    public class CameraItemViewModel : SelectableItemViewModelBase, ICameraItemViewModel
    {
        /// <summary>
        /// A camera on this port gets a tooltip variant without the port.
        /// </summary>
        private const int DefaultPort = 80;
        /// <summary>
        /// Together with VideoSourceStartIndex, this decides in FetchSnapshotAsync whether a
        /// single-source camera has a valid index.
        /// </summary>
        private const int OneVideoSourceCount = 1;
        /// <summary>
        /// Derived names longer than this are cut in SetName.
        /// </summary>
        private const int MaxCameraNameLength = 50;
        private const string SiteAndCameraNameFormat = "{0}: {1}";
        private const int VideoSourceStartIndex = 0;

        private readonly ISnapshotService snapshotService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        /// <summary>
        /// Only SetFailedImage sets this, and nothing resets it, so once a fetch fails the
        /// no-snapshot overlay stays visible.
        /// </summary>
        private bool noSnapshotAvailable;
        
        public CameraItemViewModel(CameraItemViewModelParameters parameters, ISnapshotService snapshotService, IRemoteAccessInformationService remoteAccessInformationService)
        {
            // Only the parameters object is checked; the two services are stored as given.
            Parameter.RequiresNotNull(parameters);

            this.snapshotService = snapshotService;
            this.remoteAccessInformationService = remoteAccessInformationService;

            Address = parameters.Address;
            Port = parameters.Port;
            Credentials = parameters.Credentials;
            VideoSourceIndex = parameters.VideoSourceIndex;
            VideoSourceCount = parameters.VideoSourceCount;
            HasPirSupport = parameters.HasPirSupport;
            SerialNumber = parameters.SerialNumber;
            ModelName = parameters.ModelName;
            IsMultipleViewDevice = parameters.IsMultipleViewDevice;
            FirmwareVersion = parameters.FirmwareVersion;
            LocalAddressInOriginalSite = parameters.LocalAddressInOriginalSite;
            IsAddedFromOtherSite = parameters.IsAddedFromOtherSite;

            // This is the only status from which FetchSnapshotAsync will start a fetch.
            Status = CameraItemStatus.SnapshotNotLoaded;
            InternetCameraInfo = parameters.InternetCameraInfo;

            // SetName reads InternetCameraInfo, VideoSourceCount, SerialNumber and
            // VideoSourceIndex, so it must run after they are assigned above.
            SetName(parameters.ViewAreaName);

            // The command only switches editing on; nothing in this class switches it off.
            EditNameCommand = new RelayCommand(() => IsEditing = true);
            // Name is checked against null or whitespace-only values, so clearing the name in the
            // editor produces a validation error.
            RegisterValidators((Expression<Func<object>>)(() => Name), new NullOrWhiteSpaceStringValidator());
        }

        public ICommand EditNameCommand { get; private set; }

        public bool IsReadOnly
        {
            get { return base.IsReadOnly; }
            // After forwarding to the base, every property is re-announced so bindings that depend
            // on read-only state re-evaluate.
            set
            {
                base.IsReadOnly = value;
                NotifyAllPropertiesChanged();
            }
        }

        public string Name
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ImageSource Source
        {
            get { return Get<ImageSource>(); }
            private set { Set(value); }
        }

        public CameraItemStatus Status
        {
            get { return Get<CameraItemStatus>(); }
            private set { Set(value); }
        }

        public string ToolTip
        {
            get
            {
                // There are four tooltip variants. The port is omitted on port 80 or for a remote
                // camera, and the source number is shown only when there is more than one source,
                // counted from 1. For example, port 8080 with index 1 of 2 sources uses
                // AddCamera_CameraItemToolTip with source 2.
                bool isRemote = remoteAccessInformationService.IsRemote(Address);
                if (Port == DefaultPort || isRemote)
                {
                    // For a remote camera a fixed resource text replaces the real address.
                    string address = isRemote ? Properties.Resources.RemoteAccessAddress : Address;
                    return VideoSourceCount <= 1
                               ? Properties.Resources.AddCamera_CameraItemNoPortNoSourceToolTip.FormatUI(address, SerialNumber, ModelName)
                               : Properties.Resources.AddCamera_CameraItemNoPortToolTip.FormatUI(address, SerialNumber, ModelName, VideoSourceIndex + 1);
                }

                return VideoSourceCount <= 1
                           ? Properties.Resources.AddCamera_CameraItemNoSourceToolTip.FormatUI(Address, Port, SerialNumber, ModelName)
                           : Properties.Resources.AddCamera_CameraItemToolTip.FormatUI(Address, Port, SerialNumber, ModelName, VideoSourceIndex + 1);
            }
        }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public InternetCameraInfo InternetCameraInfo { get; private set; }

        public Visibility FilterVisibility
        {
            get { return Get<Visibility>(); }
            set { Set(value); }
        }

        public NetworkCredential Credentials { get; private set; }

        public int VideoSourceIndex { get; private set; }

        public int VideoSourceCount { get; private set; }

        public bool HasPirSupport { get; private set; }

        public string SerialNumber { get; private set; }

        public string FirmwareVersion { get; private set; }

        public string ModelName { get; private set; }

        public bool IsMultipleViewDevice { get; private set; }

        public bool IsEditing
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string LocalAddressInOriginalSite { get; private set; }

        public bool IsAddedFromOtherSite { get; private set; }

        public Visibility NoSnapshotVisibility
        {
            get
            {
                // This property has no change notification of its own; it is refreshed by the
                // NotifyAllPropertiesChanged call in SetFailedImage.
                return noSnapshotAvailable
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
        }

        public override async Task OnLoadedAsync()
        {
            // The fetch runs on the thread pool, and the caller awaits it until it finishes.
            await Task.Run(() => FetchSnapshotAsync());
        }

        public object[] GetFilterableObjects()
        {
            // These are the values a text filter matches against. Name is the current, possibly
            // edited, name.
            return new object[] { Address, SerialNumber, ModelName, Name };
        }

        public override string ToString()
        {
            string cameraAddress = Address + ":" + Port;

            string cameraView = SerialNumber + " - " + VideoSourceIndex;
            // A single anonymous object is joined, so the separator is unused, and the result is
            // the anonymous type's own text, listing each member as name = value; log messages use
            // it.
            return string.Join(",", new { Name, cameraView, cameraAddress, ModelName, FirmwareVersion });
        }

        private void SetName(string viewAreaName)
        {
            string name;
            if (InternetCameraInfo != null)
            {
                // An internet camera is named after its site and camera, for example site "Lobby"
                // and camera "Door" give "Lobby: Door".
                name = SiteAndCameraNameFormat.FormatUI(InternetCameraInfo.SiteName, InternetCameraInfo.CameraName);
            }
            else
            {
                // A single-source camera uses its serial number. Otherwise the view area name is
                // used, or the 1-based index when that name is null, so index 2 without a name
                // contributes "3".
                string cameraName = VideoSourceCount <= 1
                           ? SerialNumber
                           : Properties.Resources.AddCamera_NameAndPort.FormatUI(SerialNumber, viewAreaName ?? (VideoSourceIndex + 1).ToString(CultureInfo.InvariantCulture));
                name = cameraName;
            }

            // A 60-character name keeps its first 50 characters, and trailing spaces are then
            // trimmed, so the result can be shorter than 50.
            Name = name.Length <= MaxCameraNameLength ? name : name.Substring(0, MaxCameraNameLength).TrimEnd();
        }

        private async Task FetchSnapshotAsync()
        {
            // Later loads do nothing once a fetch has started or finished, which also blocks a
            // retry after Error.
            if (Status != CameraItemStatus.SnapshotNotLoaded)
            {
                return;
            }

            Status = CameraItemStatus.Working;
            
            try
            {
                // Multi-source cameras fetch for any index, but a single-source camera fetches
                // only at index 0. For example, a count of 1 with index 2 gives false, and the
                // item goes to Error.
                bool shouldFetchSnapshot = VideoSourceCount != OneVideoSourceCount || VideoSourceIndex == VideoSourceStartIndex;
                if (shouldFetchSnapshot)
                {
                    // The flag tells the service whether the device has several sources. No
                    // cancellation is possible.
                    Stream snapshotStream = await snapshotService.GetSnapshotAsync(Address, Port, Credentials, VideoSourceIndex, VideoSourceCount > 1, CancellationToken.None);
                    SetImage(snapshotStream);
                    // Ok is set only after the stream has been decoded into an image without
                    // throwing.
                    Status = CameraItemStatus.Ok;
                }
                else
                {
                    Log.Warn("Snapshot unavailable. Video source index {0} is invalid for camera {1}.", VideoSourceIndex, this);
                    SetFailedImage();
                }
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to get image from {0}, {1}", this, exception);
                SetFailedImage();
            }
            catch (NotSupportedException exception)
            {
                Log.Info("Invalid image format {0}", exception);
                SetFailedImage();
            }
        }

        private void SetImage(Stream snapshotStream)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = snapshotStream;
            image.EndInit();
            // Freezing makes the bitmap, built on a thread-pool thread, usable from the UI thread.
            image.Freeze();
            Source = image;
        }

        private void SetFailedImage()
        {
            noSnapshotAvailable = true;
            Status = CameraItemStatus.Error;
            // Everything is re-announced because NoSnapshotVisibility has no setter to raise its
            // own change.
            NotifyAllPropertiesChanged();
        }
    }
}
