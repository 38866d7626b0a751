/*
 * Builds the stream quality dialog's view model from the dialog parameters by creating three child
 * view models. The split-video control is made from the camera. The profile settings control is
 * made from the profiles, the resolutions and the video ids that the split-video model reports.
 * The multistreaming control is made from the flag and the high profile's resolution. The base
 * class handles help and saving the window geometry. After the dialog closes, callers read the
 * edited profiles through the two Get methods, which pass straight through to the profile settings
 * control.
 */
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.ApplicationWindow;
using CameraCompanion.Components.ConsistentDialogs;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo;
using CameraCompanion.Components.Help;
using CameraCompanion.Properties;
using Services.Components.Cameras;
using Services.Components.StreamProfiles;
using System;
using System.Windows;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private
{
  internal class VideoSettingsDialogViewModel : ConsistentDialogViewModelBase, IVideoSettingsDialogViewModel
  {
    #region Members

    private readonly IProfileSettingsControlViewModel profileSettingsControlViewModel;

    #endregion

    #region Constructors

    public VideoSettingsDialogViewModel(
      VideoSettingsDialogParameters videoSettingsDialogParameters, IHelpService helpService, IScreenParameters screenParameters,
      IVideoSettingsDialogSettings videoDialogSettings, Func<ProfileSettingsControlViewModelParameters, IProfileSettingsControlViewModel> provider, Func<Camera, ISplitVideoControlViewModel> splitVideoControlViewModelProvider, Func<MultistreamingControlViewModelParameters, IMultistreamingControlViewModel> multProvider) :
      base(videoDialogSettings, screenParameters, helpService, HelpId.VideoQualitySettings)
    {
      Parameter.RequiresNotNull(videoSettingsDialogParameters, "videoSettingsDialogParameters");
      // This has to be created first, because the profile settings parameters below call
      // GetHighVideoId and GetLowVideoId on it.
      SplitVideoControlViewModel = splitVideoControlViewModelProvider(videoSettingsDialogParameters.Camera);

      IsMultistreamingSupported = videoSettingsDialogParameters.IsMultistreamingSupported;
      var parameters = new ProfileSettingsControlViewModelParameters(
        videoSettingsDialogParameters.LowStreamProfile,
        videoSettingsDialogParameters.HighStreamProfile,
        videoSettingsDialogParameters.SupportedResolutions,
        SplitVideoControlViewModel.GetHighVideoId(),
        SplitVideoControlViewModel.GetLowVideoId(),
        videoSettingsDialogParameters.IsMultistreamingEnabled);

      profileSettingsControlViewModel = provider(parameters);

      // The multistreaming control is given the flag and the high profile's video resolution, both
      // as they were when the dialog opened.
      MultistreamingControlViewModel = multProvider(new MultistreamingControlViewModelParameters(videoSettingsDialogParameters.IsMultistreamingEnabled, videoSettingsDialogParameters.HighStreamProfile.VideoResolution));
    }

    #endregion

    #region Properties

    #region IVideoSettingsDialogViewModel Members

    public IMultistreamingControlViewModel MultistreamingControlViewModel { get; private set; }
    public ISplitVideoControlViewModel SplitVideoControlViewModel { get; private set; }
    public IProfileSettingsControlViewModel ProfileSettingsControlViewModel { get { return profileSettingsControlViewModel; } }

    /// <summary>
    /// This is read live from the multistreaming control, so it gives the user's current choice,
    /// not the value the dialog opened with.
    /// </summary>
    public bool IsMultistreamingEnabled
    {
      get { return MultistreamingControlViewModel.IsMultistreamingEnabled; }
    }

    public bool IsMultistreamingSupported
    {
      // Set once in the constructor through the private setter, so it never changes afterwards.
      get { return Get<bool>("IsMultistreamingSupported"); }
      private set { Set(value, "IsMultistreamingSupported"); }
    }

    public bool IsHidingSettings
    {
      get { return Get<bool>("IsHidingSettings"); }
      // Raises change notifications for every property, so bindings on derived values such as
      // ShowHideSettingsTooltip and the visibility pick up the new state.
      set { Set(value, "IsHidingSettings"); NotifyAllPropertiesChanged(); }
    }

    public string ShowHideSettingsTooltip
    {
      // The tooltip names the opposite action: while settings are hidden it offers to show them,
      // and while shown it offers to hide them.
      get { return IsHidingSettings ? Resources.VideoSettingsDialog_ShowSettings : Resources.VideoSettingsDialog_HideSettings; }
    }

    public Visibility MultistreamingVisibility
    {
      // Depends only on IsMultistreamingSupported, which is fixed at construction.
      get { return !IsMultistreamingSupported ? Visibility.Collapsed : Visibility.Visible; }
    }

    #endregion

    /// <summary>
    /// Both Get methods simply return what the profile settings control builds; this class adds no
    /// logic of its own.
    /// </summary>
    public StreamProfile GetNewHighStreamProfile()
    {
      return profileSettingsControlViewModel.GetNewHighStreamProfile();
    }

    public StreamProfile GetNewLowStreamProfile()
    {
      return profileSettingsControlViewModel.GetNewLowStreamProfile();
    }

    #endregion
  }
}
