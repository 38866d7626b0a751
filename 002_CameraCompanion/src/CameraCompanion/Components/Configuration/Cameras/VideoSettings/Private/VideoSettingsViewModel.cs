/*
 * Drives the edit command for a camera's video settings. Update stores the latest camera
 * configuration, and the command is only enabled while that configuration exists with status Ok.
 * Running the command fetches the dialog parameters behind a progress dialog, builds the dialog
 * view model through the provider and shows it as a modal dialog. Only if the dialog is accepted
 * does it hand that view model to the dialog service to apply the changes. Every step reads the
 * stored configuration, so Update must come before the command can run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private;
using CameraCompanion.Components.Progress;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Profiles.Settings;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Media.StreamProfiles;


namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
  internal class VideoSettingsViewModel : ViewModelBase, IVideoSettingsViewModel
  {
    #region Members

    private readonly IViewService viewService;
    private readonly IVideoSettingsDialogService videoSettingsDialogService;
    private readonly IStreamProfileSettingsService streamProfileSettingsService;
    private readonly IProgressService progressService;
    private readonly Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> provider;
    private readonly IViewModelBase hostViewModel;

    /// <summary>
    /// Null until the first Update, and replaced as a whole on each later call.
    /// </summary>
    private CameraConfiguration currentCameraConfiguration;

    #endregion

    #region Constructors

    public VideoSettingsViewModel(IViewService viewService, IVideoSettingsDialogService videoSettingsDialogService,
      IStreamProfileSettingsService streamProfileSettingsService, IProgressService progressService,
      Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> provider, IViewModelBase hostViewModel)
    {
      this.viewService = viewService;
      this.videoSettingsDialogService = videoSettingsDialogService;
      this.streamProfileSettingsService = streamProfileSettingsService;
      this.progressService = progressService;
      this.provider = provider;
      this.hostViewModel = hostViewModel;

      // The command runs the async opener, with CanOpenVideoSettingsDialog as its enabling
      // predicate.
      EditCommand = new RelayCommandAsync(OpenVideoSettingsDialogAsync, CanOpenVideoSettingsDialog);
    }

    #endregion

    #region Properties

    #region IVideoSettingsViewModel Members

    public RelayCommandAsync EditCommand { get; private set; }

    #endregion

    #endregion

    #region Public Methods

    public void Update(CameraConfiguration cameraConfiguration)
    {
      Log.Info("Updating view model with new camera configuration.");

      Parameter.RequiresNotNull(cameraConfiguration, "cameraConfiguration");

      currentCameraConfiguration = cameraConfiguration;
      // Raises change notifications for every property so that bindings query this view model
      // again after the configuration changes.
      NotifyAllPropertiesChanged();
    }

    #endregion

    #region Private Methods

    private async Task OpenVideoSettingsDialogAsync()
    {
      Log.Info("ControlEvent - Opening stream quality dialog.");

      // Null means the camera call failed with a VapixException that has already been logged, so
      // no dialog is shown.
      VideoSettingsDialogParameters videoSettingsDialogParameters = await GetVideoSettingsDialogParametersAsync();

      if (videoSettingsDialogParameters == null)
      {
        return;
      }

      IVideoSettingsDialogViewModel videoSettingsDialogViewModel = provider(videoSettingsDialogParameters);

      var isViewModelAccepted = viewService.ShowDialog<VideoSettingsDialog>(hostViewModel, videoSettingsDialogViewModel);
      // ShowDialog returns a nullable bool, and a null result counts as cancel just as false does,
      // so nothing is applied.
      if (isViewModelAccepted ?? false)
      {
        // Sends the multistreaming flag from the parameters as they were when the dialog opened,
        // plus the dialog view model that holds the edited state.
        await videoSettingsDialogService.ApplyDialogChangesAsync(currentCameraConfiguration.Camera, currentCameraConfiguration.IsMultiplePortDevice, currentCameraConfiguration.IsMultipleViewDevice,
          videoSettingsDialogParameters.IsMultistreamingEnabled, videoSettingsDialogViewModel);
      }
    }

    private async Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync()
    {
      try
      {
        // RetrievesVideoSettingsParametersAsync is called while the arguments are evaluated. Its
        // synchronous part, including the camera conversion and both profile lookups, runs before
        // the progress dialog receives the task.
        VideoSettingsDialogParameters videoSettingsDialogParameters =
          await
            progressService.ShowProgressDialogAsync(hostViewModel, RetrievesVideoSettingsParametersAsync(),
              Resources.VideoSettingsDialog_ProgressTitle, Resources.VideoSettingsDialog_Progress,
              Resources.VideoSettingsDialog_CouldNotGetCameraConfiguration);

        return videoSettingsDialogParameters;
      }
      catch (VapixException ex)
      {
        // Only VapixException is caught here; any other exception propagates to the command.
        Log.Warn("Failed to get video settings dialog parameters from {0}, {1}", currentCameraConfiguration.Camera, ex);
        return null;
      }
    }

    private Task<VideoSettingsDialogParameters> RetrievesVideoSettingsParametersAsync()
    {
      // The camera is converted once, and the result is reused for both default profile name
      // lookups and for the service call.
      VapixCamera vapixCamera = currentCameraConfiguration.Camera.ToVapixCamera(currentCameraConfiguration.IsMultiplePortDevice, currentCameraConfiguration.IsMultipleViewDevice);

      // The final flag is true for any storage status other than NoStorage.
      return videoSettingsDialogService.GetVideoSettingsDialogParametersAsync(
        currentCameraConfiguration.Camera, vapixCamera,
        GetHighStreamProfile(currentCameraConfiguration.StreamProfiles, vapixCamera),
        GetLowStreamProfile(currentCameraConfiguration.StreamProfiles, vapixCamera),
        currentCameraConfiguration.Resolutions,
        currentCameraConfiguration.StorageStatus != StorageStatus.NoStorage);
    }

    private bool CanOpenVideoSettingsDialog()
    {
      // Both conditions are required, so the command stays disabled before the first Update and
      // whenever the configuration status is not Ok.
      return currentCameraConfiguration != null && currentCameraConfiguration.Status == ConfigurationStatus.Ok;
    }

    private StreamProfile GetHighStreamProfile(System.Collections.Generic.IEnumerable<StreamProfile> availableProfiles, VapixCamera vapixCamera)
    {
      // First throws if no profile matches. The default high name is queried again for every
      // profile the predicate examines.
      return availableProfiles.First(p => p.Name.Equals(streamProfileSettingsService.GetDefaultHighProfileName(vapixCamera)));
    }

    private StreamProfile GetLowStreamProfile(System.Collections.Generic.IEnumerable<StreamProfile> availableProfiles, VapixCamera vapixCamera)
    {
      // Same lookup as the high profile, but using the default low profile name.
      return availableProfiles.First(p => p.Name.Equals(streamProfileSettingsService.GetDefaultLowProfileName(vapixCamera)));
    }

    #endregion
  }
}
