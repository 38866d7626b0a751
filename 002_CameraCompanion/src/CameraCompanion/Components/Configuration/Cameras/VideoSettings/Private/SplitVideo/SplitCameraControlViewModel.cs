namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
  using System;
  using System.Threading.Tasks;

  using Telvonex.Core.Contracts;

  using CameraCompanion.Components.LiveView;
  using CameraCompanion.Components.Media;

  using Services.Components.CameraCapabilities;
  using Services.Components.MediaStreaming;
  using Services.Components.Playback;
  using Services.Components.StreamingSessions;
  using Services.Components.StreamProfiles;

  internal class SplitCameraControlViewModel : CameraControlViewModelBase, ISplitCameraControlViewModel
  {
    private readonly IDataRateObserver dataRateObserver;
    private readonly IHardwareDecodingSetting hardwareDecodingSetting;
    private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;

    private Resolution resolution;
    private int frameRate;

    private readonly VideoId videoId = VideoId.NewId();
    private bool isUsingDefaultStreamProfile = true;

    public SplitCameraControlViewModel(CameraControlViewModelParameters parameters, IStreamingSessionService streamingSessionService,
      ICapabilitiesService capabilitiesService, ICameraStatusControlViewModel cameraStatusControlViewModel, IUrlBuilder urlBuilder, 
      IStreamProfileSettingsService streamProfileSettingsService, IReconnectionTimer reconnectionTimer,
      IDataRateObserver dataRateObserver, IHardwareDecodingSetting hardwareDecodingSetting, IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting)
      : base(parameters, streamingSessionService, capabilitiesService, cameraStatusControlViewModel, urlBuilder, streamProfileSettingsService, reconnectionTimer)
    {
      this.dataRateObserver = dataRateObserver;
      this.hardwareDecodingSetting = hardwareDecodingSetting;
      this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
    }

    public VideoId VideoId
    {
      get { return this.videoId; }
    }

    public bool IsHardwareDecodingEnabled
    {
      get { return this.preferHigherQualityVideoSetting.Value && this.hardwareDecodingSetting.Value.IsEnabled; }
    }

    public uint AdapterId
    {
      get { return IsHardwareDecodingEnabled ? this.hardwareDecodingSetting.Value.AdapterId : 0; }
    }

    protected override bool IsAllowedToStart
    {
      get { return true; }
    }

    public async Task ChangeProfileAsync(Resolution newResolution, int newFrameRate)
    {
      Parameter.RequiresNotNull(newResolution);
      Parameter.Requires(newFrameRate >= 0);

      this.resolution = newResolution;
      this.frameRate = newFrameRate;

      this.dataRateObserver.OnNext(new VideoDataRate(this.videoId, 0.0));

      await RestartLiveViewAsync();

      this.isUsingDefaultStreamProfile = false;
    }

    protected override ILiveMediaConfiguration GetLiveViewConfig(int videoSourceIndex, Capabilities capabilities)
    {
      if (this.isUsingDefaultStreamProfile)
      {
        return base.GetLiveViewConfig(videoSourceIndex, capabilities);
      }
      return new CustomLiveMediaConfiguration(this.resolution, this.frameRate);
    }

    protected override void UpdateDataRate(DataRate dataRate)
    {
      this.dataRateObserver.OnNext(new VideoDataRate(this.videoId, dataRate.CurrentDataRate));
    }

    private async Task RestartLiveViewAsync()
    {
      StopLiveView();
      await StartLiveViewAsync();
    }
  }
}
