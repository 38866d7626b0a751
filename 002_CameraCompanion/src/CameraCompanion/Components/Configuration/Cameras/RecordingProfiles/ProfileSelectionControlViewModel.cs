/*
 * Keeps the high and low stream profiles for one camera and tracks which one is selected. The
 * constructor builds both profiles from the available list by matching the default names reported
 * for the camera, then sets the selection from the incoming selected profile. The dialog command
 * first fetches the dialog parameters from the camera behind a progress dialog. It then builds a
 * dialog view model through the injected factory and shows it, and on confirmation replaces both
 * profiles and the selection with the edited ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings;
using CameraCompanion.Components.Progress;
using CameraCompanion.Properties;
using Services.Components.Cameras;
using Services.Components.RecordConfiguration;
using Services.Components.StreamProfiles;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
  public class ProfileSelectionControlViewModel : ViewModelBase, IProfileSelectionControlViewModel
  {
    private readonly IViewService viewService;
    private readonly IVideoSettingsDialogService videoSettingsDialogService;
    private readonly IStreamProfileSettingsService streamProfileSettingsService;
    private readonly IProgressService progressService;
    
    private readonly RelayCommandAsync openVideoQualitySettingsDialogCommand;
    
    private readonly Camera camera;
    private readonly VapixCamera vapixCamera;
    private readonly IEnumerable<Resolution> resolutions;

    /// <summary>
    /// Factory that turns the fetched dialog parameters into the dialog view model; it is called
    /// once each time the dialog opens.
    /// </summary>
    private readonly System.Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> provider;
    
    public ProfileSelectionControlViewModel(ProfileSelectionControlParameters parameters, 
                                            System.Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> provider, 
                                            IViewService viewService, 
                                            IVideoSettingsDialogService videoSettingsDialogService,
                                            IStreamProfileSettingsService streamProfileSettingsService,
                                            IProgressService progressService)
    {
      this.provider = provider;
      this.viewService = viewService;
      this.videoSettingsDialogService = videoSettingsDialogService;
      this.streamProfileSettingsService = streamProfileSettingsService;
      this.progressService = progressService;
      
      camera = parameters.Camera;
      // Derived once here from the port and view flags; every later camera call reuses this
      // instance.
      vapixCamera = parameters.Camera.ToVapixCamera(parameters.IsMultiplePortDevice, parameters.IsMultipleViewDevice);
      resolutions = parameters.Resolutions;

      openVideoQualitySettingsDialogCommand = new RelayCommandAsync(OpenVideoSettingsDialogAsync);

      // CreateProfiles must run first, because the IsHighProfileSelected setter picks
      // HighStreamProfile or LowStreamProfile, which would otherwise still be null. A selected
      // profile whose name contains the high profile's name counts as high, and any other counts
      // as low.
      CreateProfiles(parameters.AvailableProfiles);
      IsHighProfileSelected = parameters.SelectedStreamProfile.Name.Contains(HighStreamProfile.Profile.Name);
    }

    /// <summary>
    /// Gets the command for opening the video quality settings dialog.
    /// </summary>
    public RelayCommandAsync OpenVideoQualitySettingsDialogCommand => openVideoQualitySettingsDialogCommand;

    /// <summary>
    /// Contains description, frame rate and resolution for the high stream profile.
    /// </summary>
    public StreamProfileInfo HighStreamProfile { get; private set; }

    /// <summary>
    /// Contains description, frame rate and resolution for the low stream profile.
    /// </summary>
    public StreamProfileInfo LowStreamProfile { get; private set; }

    /// <summary>
    /// Gets or sets if the high stream profile is selected.
    /// </summary>
    public bool IsHighProfileSelected
    {
      get { return Get<bool>(); }
      set
      {
        Set(value);
        // Keeps SelectedStreamProfile in step with the flag: true picks HighStreamProfile, false
        // picks LowStreamProfile.
        SelectedStreamProfile = value ? HighStreamProfile : LowStreamProfile;
      }
    }

    /// <summary>
    /// Gets or sets if the low stream profile is selected.
    /// </summary>
    public bool IsLowProfileSelected
    {
      // Not stored on its own: it is always the inverse of IsHighProfileSelected, and its setter
      // routes through that setter so the selected profile changes too.
      get { return !IsHighProfileSelected; }
      set
      {
        IsHighProfileSelected = !value;
        Set(value);
      }
    }

    /// <summary>
    /// Gets or sets the selected stream profile.
    /// </summary>
    public StreamProfileInfo SelectedStreamProfile
    {
      get { return Get<StreamProfileInfo>(); }
      private set
      {
        Set(value);
        // FrameRate, Resolution and the selection flags raise no notification of their own, so
        // each change of the selected profile is followed by a notification for all properties.
        NotifyAllPropertiesChanged();
      }
    }

    /// <summary>
    /// Empty string while no profile is selected.
    /// </summary>
    public string FrameRate => SelectedStreamProfile != null ? SelectedStreamProfile.FrameRate : string.Empty;

    public string Resolution => SelectedStreamProfile != null ? SelectedStreamProfile.Resolution : string.Empty;

    /// <summary>
    /// Gets the view model for the video settings dialog.
    /// </summary>
    public IVideoSettingsDialogViewModel VideoSettingsDialogViewModel { get; private set; }
    
    private async Task OpenVideoSettingsDialogAsync()
    {
      Log.Info("ControlEvent - Opening stream quality dialog.");

      // Null here means the camera call failed with a VapixException, and no dialog is shown.
      var parameters = await GetVideoSettingsDialogParametersAsync();
      if (parameters != null)
      {
        var viewModel = provider(parameters);
        VideoSettingsDialogViewModel = viewModel;
        var result = viewService.ShowDialog<VideoSettingsDialog>(this, viewModel);
        // Only a result equal to true applies the edits; any other result leaves both profiles
        // unchanged.
        if (result == true)
        {
          var newHighProfile = viewModel.GetNewHighStreamProfile();
          var newLowProfile = viewModel.GetNewLowStreamProfile();

          var highStreamProfile = new StreamProfileInfo(Properties.Resources.StreamProfileQuality_High, newHighProfile);
          var lowStreamProfile = new StreamProfileInfo(Properties.Resources.StreamProfileQuality_Low, newLowProfile);

          // The selection is rebuilt from the new profiles using the current flag, so the chosen
          // side stays the same while its settings change.
          SelectedStreamProfile = IsHighProfileSelected ? highStreamProfile : lowStreamProfile;
          HighStreamProfile = highStreamProfile;
          LowStreamProfile = lowStreamProfile;
        }
      }
    }
    
    private async Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync()
    {
      try
      {
        // Runs the retrieval under a progress dialog. Only a VapixException is caught and turned
        // into a null result; other exceptions propagate to the command.
        return await progressService.ShowProgressDialogAsync(this,
          RetrieveVideoSettingsParametersAsync(),
          Properties.Resources.VideoSettingsDialog_ProgressTitle,
          Properties.Resources.VideoSettingsDialog_Progress,
          Properties.Resources.VideoSettingsDialog_CouldNotGetCameraConfiguration, null);
      }
      catch (VapixException ex)
      {
        Log.Warn("Failed to get video settings dialog parameters from {0}, {1}", vapixCamera, ex);
        return null;
      }
    }
    
    private Task<VideoSettingsDialogParameters> RetrieveVideoSettingsParametersAsync()
    {
      // Sends the settings of the current profiles and the known resolutions, always with the
      // storage flag set to true.
      return videoSettingsDialogService.GetVideoSettingsDialogParametersAsync(
        camera, vapixCamera,
        HighStreamProfile.Profile, LowStreamProfile.Profile, resolutions, true);
    }
    
    private void CreateProfiles(IEnumerable<StreamProfile> availableProfiles)
    {
      // First throws InvalidOperationException if no available profile has the default name. The
      // default name is requested from the service again for each profile compared.
      var defaultHighStreamProfileParameters = availableProfiles.First(p => p.Name.Equals(streamProfileSettingsService.GetDefaultHighProfileName(vapixCamera)));
      var defaultLowStreamProfileParameters = availableProfiles.First(p => p.Name.Equals(streamProfileSettingsService.GetDefaultLowProfileName(vapixCamera)));

      HighStreamProfile = new StreamProfileInfo(Properties.Resources.StreamProfileQuality_High, defaultHighStreamProfileParameters);
      LowStreamProfile = new StreamProfileInfo(Properties.Resources.StreamProfileQuality_Low, defaultLowStreamProfileParameters);
    }
  }
}
