/*
 * Opens the video overlay dialog for the camera the host currently has selected and writes back
 * settings the user confirms. Execute fetches that camera's overlay settings asynchronously while
 * a progress dialog tracks the same task. On success a factory builds the dialog view model from
 * the camera and settings, and only a true dialog result sends the edited settings to the
 * configuration service. CanExecute allows this only for a selected camera whose status is Ok.
 */
using System;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Progress;
using CameraCompanion.Components.Configuration.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Private.Cameras.Private.Overlay;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private
{
    /// <summary>
    /// Shows the video overlay configuration dialog.
    /// </summary>
    internal class VideoOverlayCommand : IVideoOverlayCommand, ICommand
    {
        #region Private Fields

        private readonly Func<CameraCompanion.Cameras.Camera, OverlaySettings, IVideoOverlayDialogViewModel>
            videoOverlayDialogViewModelProvider;

        private readonly IViewModelBase host;
        private readonly Func<ICameraConfigurationViewModel> selectedCameraProvider;
        private readonly ICameraConfigurationService cameraConfigurationService;
        private readonly IProgressService progressService;
        private readonly IViewService viewService;
        #endregion

        #region Constructor

        public VideoOverlayCommand(
            VideoOverlayParameters commandParameters,
            IViewService viewService,
            ICameraConfigurationService cameraConfigurationService,
            IProgressService progressService,
            Func<CameraCompanion.Cameras.Camera, OverlaySettings, IVideoOverlayDialogViewModel>
                videoOverlayDialogProvider)
        {
            // Checked first because Host and SelectedCameraProvider are read from the parameters
            // right after.
            Parameter.RequiresNotNull(commandParameters, "commandParameters");

            this.host = commandParameters.Host;
            this.selectedCameraProvider = commandParameters.SelectedCameraProvider;
            this.videoOverlayDialogViewModelProvider = videoOverlayDialogProvider;
            this.viewService = viewService;
            this.cameraConfigurationService = cameraConfigurationService;
            this.progressService = progressService;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested lets WPF re-run CanExecute on its own
        /// requery triggers; this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            // The same fetch task drives both the progress dialog and the continuation chain
            // below.
            var task = this.cameraConfigurationService.GetOverlaySettingsAsync(this.selectedCameraProvider().Camera);

            this.progressService.ShowProgressDialog(
                this.host,
                task,
                Resources.VideoOverlaySettings_Title,
                Resources.VideoOverlaySettings_Description,
                Resources.VideoOverlaySettings_Failed);

            // A removed camera or a VAPIX protocol error only logs a warning, so the overlay
            // dialog is not opened for them.
            task.Then(settings =>
            {
                this.HandleGetOverlaySettings(settings);
            })
                .Catch<CameraRemovedException>(
                    e =>
                    {
                        Log.Warn("Camera has been removed");
                    })
                .Catch<VapixException>(
                    e =>
                    {
                        Log.Warn("Protocol error: {0}", e);
                    })
                .FailOnFaulted();
        }

        public bool CanExecute(object parameter)
        {
            // The provider is called twice; a missing selection or any status other than Ok
            // disables the command.
            return this.selectedCameraProvider() != null
                && this.selectedCameraProvider().StatusViewModel.Status == ConfigurationStatus.Ok;
        }

        #endregion

        #region Event Handlers

        private void HandleGetOverlaySettings(OverlaySettings settings)
        {
            Log.Info("ControlEvent - Show video overlay settings");

            // The selection is read again here, after the fetch has finished, rather than captured
            // when Execute started.
            var viewModel = this.videoOverlayDialogViewModelProvider(
                this.selectedCameraProvider().Camera,
                settings);

            var result = this.viewService.ShowDialog<VideoOverlayDialog>(this.host, viewModel);
            // ShowDialog returns a nullable bool, so both false and null count as cancel and
            // nothing is written.
            if (result == true)
            {
                this.cameraConfigurationService.SetVideoStreamOverlay(
                    this.selectedCameraProvider().Camera, viewModel.OverlaySettings);
            }
        }

        #endregion
    }
}
