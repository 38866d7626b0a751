using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CameraCompanion.Components.Snapshot;
using CameraCompanion.Components.Snapshot.Result;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Media.Video.Private
{
    /// <summary>
    /// The large video of the live view and of the full screen cells (the newer counterpart of the older
    /// MainCameraControlViewModel, on the newer video control): it streams whenever asked, is not stretched when its
    /// format is a corridor or a panorama, and saves a snapshot of what it shows to the path it is given (the view renders
    /// it to the file and tells this view model when it is written).
    /// </summary>
    internal class MainVideoControlViewModel : VideoControlViewModelBase, IMainVideoControlViewModel, ISnapshotSubscriber, ISnapshotVisualizerViewModel
    {
        private readonly IResolutionFormatLookup resolutionFormat;
        private readonly ISnapshotResultService snapshotResultService;

        public MainVideoControlViewModel(VideoControlViewModelParameters parameters,
            IStreamingSessionService streamingSessionService,
            IDeviceParametersCache parametersCache,
            ICameraStatusControlViewModel cameraStatusControlViewModel,
            IUrlBuilder urlBuilder,
            IStreamProfileSettingsService streamProfileSettingsService,
            IReconnectionTimer reconnectionTimer,
            IResolutionFormatLookup resolutionFormat,
            ISnapshotResultService snapshotResultService)
            : base(parameters, streamingSessionService, parametersCache, cameraStatusControlViewModel, urlBuilder, streamProfileSettingsService, reconnectionTimer)
        {
            this.resolutionFormat = resolutionFormat;
            this.snapshotResultService = snapshotResultService;
            IsInSplit = parameters.IsInSplit;
            IsInFullScreen = parameters.IsInFullScreen;
        }

        public bool IsInSplit { get; private set; }

        public bool IsInFullScreen { get; private set; }

        public bool IsStretchingVideo
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public Size Resolution
        {
            get { return Get<Size>(); }
            set
            {
                if (resolutionFormat.IsCorridorOrPanorama(value))
                {
                    IsStretchingVideo = false;
                }

                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public string SaveSnapshotToPath
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ImageSource SnapshotPath
        {
            get { return Get<ImageSource>(); }
            set { Set(value); }
        }

        protected override bool IsAllowedToStart
        {
            get { return true; }
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            SnapshotPath = null;
        }

        public void TakeSnapshot(string path)
        {
            SaveSnapshotToPath = path;
        }

        public void SnapshotCompleted(string path)
        {
            ISnapshotResultPresenter presenter = snapshotResultService.GetPresenter(this, true);
            presenter.ShowResult(path);
        }

        public void ShowSnapshotTakenIndication(string path)
        {
            var snapshotImage = new BitmapImage();
            snapshotImage.BeginInit();
            snapshotImage.UriSource = new Uri(path);
            snapshotImage.CacheOption = BitmapCacheOption.OnLoad;
            snapshotImage.EndInit();
            snapshotImage.Freeze();

            SnapshotPath = snapshotImage;
        }
    }
}
