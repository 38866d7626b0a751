namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo
{
  using System;
  using System.Reactive.Linq;

  using Telvonex.Core.Contracts;
  using Telvonex.UI.Mvvm;

  using CameraCompanion.Components.LiveView;

  using Services.Components.Cameras;
  using Services.Components.StreamingSessions;
  using Services.Components.StreamProfiles;

  internal class SplitVideoControlViewModel : ViewModelBase, ISplitVideoControlViewModel
  {
    private readonly Func<CameraControlViewModelParameters, ISplitCameraControlViewModel> profileCameraProvider;

    public SplitVideoControlViewModel(Camera camera, IObservableProfileSettings observableProfileSettings, IProfileChangeDelay profileChangeDelay,
      Func<CameraControlViewModelParameters, ISplitCameraControlViewModel> profileCameraProvider)
    {
      Parameter.RequiresNotNull(camera);

      this.profileCameraProvider = profileCameraProvider;

      this.HighProfileCameraViewModel = CreateHighProfileCamera(camera);
      this.LowProfileCameraViewModel = CreateLowProfileCamera(camera);

      observableProfileSettings.Where(profileData => profileData.Resolution.IsHigh)
        .Throttle(profileChangeDelay.Delay)
        .DistinctUntilChanged()
        .Subscribe(profileData => this.HighProfileCameraViewModel.ChangeProfileAsync(profileData.Resolution, profileData.FrameRate).FailOnFaulted());

      observableProfileSettings.Where(profileData => profileData.Resolution.IsLow)
        .Throttle(profileChangeDelay.Delay)
        .DistinctUntilChanged()
        .Subscribe(profileData => this.LowProfileCameraViewModel.ChangeProfileAsync(profileData.Resolution, profileData.FrameRate).FailOnFaulted());
    }

    public ISplitCameraControlViewModel HighProfileCameraViewModel
    {
      get { return Get<ISplitCameraControlViewModel>(); }
      private set { Set(value); }
    }

    public ISplitCameraControlViewModel LowProfileCameraViewModel
    {
      get { return Get<ISplitCameraControlViewModel>(); }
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

    private ISplitCameraControlViewModel CreateHighProfileCamera(Camera camera)
    {
      ISplitCameraControlViewModel splitCameraControlViewModel = this.profileCameraProvider(new CameraControlViewModelParameters(camera, StreamProfileQuality.High));
      this.HighCameraStatusControlViewModel = splitCameraControlViewModel.CameraStatusControlViewModel;

      return splitCameraControlViewModel;
    }

    private ISplitCameraControlViewModel CreateLowProfileCamera(Camera camera)
    {
      ISplitCameraControlViewModel splitCameraControlViewModel = this.profileCameraProvider(new CameraControlViewModelParameters(camera, StreamProfileQuality.Low));
      this.LowCameraStatusControlViewModel = splitCameraControlViewModel.CameraStatusControlViewModel;

      return splitCameraControlViewModel;
    }
  }
}
