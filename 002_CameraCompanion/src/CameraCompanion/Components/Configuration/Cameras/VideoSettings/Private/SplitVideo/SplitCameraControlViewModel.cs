/*
 * Extends the shared video control view model so that one camera stream can switch from its
 * default stream profile to an explicit resolution and frame rate at run time. ChangeProfileAsync
 * stores the new values, reports a zero data rate for this instance, clears the default-profile
 * flag and then stops and restarts live view. The GetLiveViewConfig override returns the base
 * configuration until the first change and a custom configuration after it. Data rates from the
 * base class go to the shared observer, tagged with this instance's VideoId, so several instances
 * can report to one observer.
 */
namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
  using System;
  using System.Threading.Tasks;

  using Telvonex.Core.Contracts;

  using CameraCompanion.Media.Video;
  using CameraCompanion.Media.Status;

  using CameraCompanion.Devices.Parameters;
  using CameraCompanion.Media.Streaming;
  using CameraCompanion.Recordings.Playback;
  using CameraCompanion.Media.StreamingSessions;
  using CameraCompanion.Media.StreamProfiles;
  using CameraCompanion.Media.StreamProfiles.Resolutions;
  using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;

  internal class SplitCameraControlViewModel : VideoControlViewModelBase, IProfileVideoControlViewModel
  {
    private readonly IDataRateObserver dataRateObserver;
    private readonly IHardwareDecodingSetting hardwareDecodingSetting;
    private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;

    private Resolution resolution;
    private int frameRate;

    /// <summary>
    /// Generated once for each instance, so every view model tags its data-rate reports with its
    /// own id.
    /// </summary>
    private readonly VideoId videoId = VideoId.NewId();
    /// <summary>
    /// Starts true, so the base profile is used until ChangeProfileAsync is first called; nothing
    /// sets it back to true.
    /// </summary>
    private bool isUsingDefaultStreamProfile = true;

    public SplitCameraControlViewModel(VideoControlViewModelParameters parameters, IStreamingSessionService streamingSessionService,
      IDeviceParametersCache parametersCache, ICameraStatusControlViewModel cameraStatusControlViewModel, IUrlBuilder urlBuilder, 
      IStreamProfileSettingsService streamProfileSettingsService, IReconnectionTimer reconnectionTimer,
      IDataRateObserver dataRateObserver, IHardwareDecodingSetting hardwareDecodingSetting, IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting)
      : base(parameters, streamingSessionService, parametersCache, cameraStatusControlViewModel, urlBuilder, streamProfileSettingsService, reconnectionTimer)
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
      // Hardware decoding counts as enabled only when both the higher-quality preference and the
      // hardware decoding setting are on.
      get { return this.preferHigherQualityVideoSetting.Value && this.hardwareDecodingSetting.Value.IsEnabled; }
    }

    public uint AdapterId
    {
      // Gives adapter 0 whenever hardware decoding is not enabled. For example, with the
      // preference off and adapter 2 configured, the result is still 0.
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

      // Replaces the old stream's last reported rate with 0.0 before the restart begins.
      this.dataRateObserver.OnNext(new VideoDataRate(this.videoId, 0.0));

      // Cleared before the restart, so any GetLiveViewConfig call from this point on returns the
      // custom configuration built from the stored values.
      this.isUsingDefaultStreamProfile = false;

      await RestartLiveViewAsync();
    }

    protected override ILiveMediaConfiguration GetLiveViewConfig(int videoSourceIndex, CachedParameters capabilities)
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
      // Stops first, then awaits the new start, so callers of ChangeProfileAsync see completion
      // only after the start has finished.
      StopLiveView();
      await StartLiveViewAsync();
    }
  }
}
