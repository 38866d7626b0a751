/*
 * Builds the pair of per-camera video view models, one for the high-quality stream profile and one
 * for the low, through an injected factory, and exposes each one's camera status view model. In
 * the constructor it splits the incoming profile settings stream by whether the resolution is high
 * or low. Each half is throttled by the configured delay, and a value equal to the previous one is
 * dropped. What remains asks the matching view model to change profile. Only the last setting in a
 * burst reaches the camera, so quick repeated edits lead to a single profile change for each
 * quality.
 */
namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
  using System;
  using System.Reactive.Linq;

  using Telvonex.Core.Contracts;
  using Telvonex.UI.Mvvm;

  using CameraCompanion.Media.Video;

  using CameraCompanion.Cameras;
  using CameraCompanion.Media.StreamingSessions;
  using CameraCompanion.Media.StreamProfiles;
  using CameraCompanion.Media.Status;
  using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;

  internal class SplitVideoControlViewModel : ViewModelBase, ISplitVideoControlViewModel
  {
    /// <summary>
    /// Factory that creates a video view model from its parameters; it is called once for each
    /// quality.
    /// </summary>
    private readonly Func<VideoControlViewModelParameters, IProfileVideoControlViewModel> profileCameraProvider;

    public SplitVideoControlViewModel(Camera camera, IObservableProfileSettings observableProfileSettings, IProfileChangeDelay profileChangeDelay,
      Func<VideoControlViewModelParameters, IProfileVideoControlViewModel> profileCameraProvider)
    {
      Parameter.RequiresNotNull(camera);

      // Must be assigned before the Create calls below, which use it.
      this.profileCameraProvider = profileCameraProvider;

      // Each Create call also sets the matching status property as a side effect.
      this.HighProfileCameraViewModel = CreateHighProfileCamera(camera);
      this.LowProfileCameraViewModel = CreateLowProfileCamera(camera);

      // Throttle waits for the delay to pass with no newer high-resolution value. For example,
      // with values at 0, 100 and 200 ms and a 500 ms delay, only the 200 ms value passes, at
      // about 700 ms. DistinctUntilChanged then skips a value equal to the last one that passed.
      observableProfileSettings.Where(profileData => profileData.Resolution.IsHigh)
        .Throttle(profileChangeDelay.Delay)
        .DistinctUntilChanged()
        .Subscribe(profileData => this.HighProfileCameraViewModel.ChangeProfileAsync(profileData.Resolution, profileData.FrameRate).FailOnFaulted());

      // Same pipeline for low resolutions, kept separate so a high change does not restart the low
      // throttle timer. A resolution for which neither IsHigh nor IsLow is true reaches neither
      // view model.
      observableProfileSettings.Where(profileData => profileData.Resolution.IsLow)
        .Throttle(profileChangeDelay.Delay)
        .DistinctUntilChanged()
        .Subscribe(profileData => this.LowProfileCameraViewModel.ChangeProfileAsync(profileData.Resolution, profileData.FrameRate).FailOnFaulted());
    }

    public IProfileVideoControlViewModel HighProfileCameraViewModel
    {
      get { return Get<IProfileVideoControlViewModel>(); }
      private set { Set(value); }
    }

    public IProfileVideoControlViewModel LowProfileCameraViewModel
    {
      get { return Get<IProfileVideoControlViewModel>(); }
      private set { Set(value); }
    }

    public ICameraStatusControlViewModel HighCameraStatusControlViewModel
    {
      get { return Get<ICameraStatusControlViewModel>(); }
      private set { Set(value); }
    }

    public ICameraStatusControlViewModel LowCameraStatusControlViewModel
    {
      get { return Get<ICameraStatusControlViewModel>(); }
      private set { Set(value); }
    }

    public VideoId GetHighVideoId()
    {
      return this.HighProfileCameraViewModel.VideoId;
    }

    public VideoId GetLowVideoId()
    {
      return this.LowProfileCameraViewModel.VideoId;
    }

    private IProfileVideoControlViewModel CreateHighProfileCamera(Camera camera)
    {
      // The status view model is taken from the created view model, so both properties refer to
      // the same instance.
      IProfileVideoControlViewModel splitCameraControlViewModel = this.profileCameraProvider(new VideoControlViewModelParameters(camera, StreamProfileQuality.High, isInSplit: false));
      this.HighCameraStatusControlViewModel = splitCameraControlViewModel.CameraStatusControlViewModel;

      return splitCameraControlViewModel;
    }

    private IProfileVideoControlViewModel CreateLowProfileCamera(Camera camera)
    {
      IProfileVideoControlViewModel splitCameraControlViewModel = this.profileCameraProvider(new VideoControlViewModelParameters(camera, StreamProfileQuality.Low, isInSplit: false));

      this.LowCameraStatusControlViewModel = splitCameraControlViewModel.CameraStatusControlViewModel;

      return splitCameraControlViewModel;
    }
  }
}
