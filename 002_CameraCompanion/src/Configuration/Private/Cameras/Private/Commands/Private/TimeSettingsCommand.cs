/*
 * Lets the user pick one NTP time server for all cameras. Execute reads the cameras' current NTP
 * settings behind a progress dialog, fills a new dialog view model from them and shows the time
 * settings dialog. On confirmation it applies either the default server or a custom one, again
 * behind a progress dialog, shows an error dialog for cameras that failed, and then restarts
 * recording rules for every camera. The host view model taken from SetTimeParameter owns all of
 * these dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI;
using CameraCompanion.Components.Progress;
using CameraCompanion.Common.UI.ValidationRules;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Components.Configuration.Cameras.TimeSettings;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private
{
    internal class TimeSettingsCommand : ITimeSettingsCommand
    {
        private readonly ICameraService cameraService;
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        private readonly INtpService ntpService;
        private readonly ICameraConfigurationService cameraConfigurationService;
        private readonly IViewModelBase host;
        private readonly Func<ITimeSettingsDialogViewModel> timeSettingsViewModelProvider;
        private readonly Func<IEnumerable<Camera>, IErrorDialogViewModel> errorDialogProvider;
        /// <summary>
        /// Replaced on each Execute; UpdateViewModel writes into whichever instance Execute last
        /// created, so it has to be assigned before UpdateViewModel runs.
        /// </summary>
        private ITimeSettingsDialogViewModel timeSettingsViewModel;

        public TimeSettingsCommand(
            ICameraService cameraService,
            IViewService viewService,
            IProgressService progressService,
            INtpService ntpService,
            ICameraConfigurationService cameraConfigurationService,
            Func<ITimeSettingsDialogViewModel> timeSettingsViewModelProvider,
            Func<IEnumerable<Camera>, IErrorDialogViewModel> errorDialogProvider,
            SetTimeParameter setTimeParameter)
        {
            this.cameraService = cameraService;
            this.viewService = viewService;
            this.progressService = progressService;
            this.ntpService = ntpService;
            this.cameraConfigurationService = cameraConfigurationService;
            this.timeSettingsViewModelProvider = timeSettingsViewModelProvider;
            this.errorDialogProvider = errorDialogProvider;
            host = setTimeParameter.Host;
        }

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested lets WPF re-run CanExecute by itself, so
        /// the command becomes enabled once cameras appear without raising an event here.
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
            Log.Info("ControlEvent - Show Time Settings");

            var getTimeSettingsTask = ntpService.GetNtpSettingsAsync(CancellationToken.None);
            progressService.ShowProgressDialog(host, getTimeSettingsTask, Resources.TimeSettings_Title, Resources.TimeSettings_GetMessage);

            timeSettingsViewModel = timeSettingsViewModelProvider();
            // Reading Result waits for the fetch if it has not finished, so the dialog is always
            // filled from the complete settings.
            UpdateViewModel(getTimeSettingsTask.Result);

            var timeSettingsResult = viewService.ShowDialog<TimeSettingsDialog>(host, timeSettingsViewModel);
            // Only a true dialog result applies the settings; any other result leaves the cameras
            // as they were.
            if (timeSettingsResult == true)
            {
                Task<NtpOperationResult> applyNtpSettingsResult;
                // The default server call takes no address, while the custom call sends the
                // address entered in the dialog.
                if (timeSettingsViewModel.IsDefaultNtp)
                {
                    applyNtpSettingsResult = ntpService.SetDefaultNtpServerAsync(CancellationToken.None);
                }
                else
                {
                    applyNtpSettingsResult = ntpService.SetCustomNtpServerAsync(timeSettingsViewModel.CustomNtpAddress, CancellationToken.None);
                }

                progressService.ShowProgressDialog(host, applyNtpSettingsResult, Resources.TimeSettings_Title, Resources.TimeSettings_SetMessage);

                // A failed result still goes on to restart recording rules; the only addition is
                // the error dialog listing the cameras the result names.
                if (!applyNtpSettingsResult.Result.Successful)
                {
                    Log.Warn("Failed to update NTP settings on some cameras.");
                    ShowErrorDialog(applyNtpSettingsResult.Result.CamerasWithError);
                }

                // Recording rules are restarted for all known cameras, not only those whose
                // settings changed.
                cameraConfigurationService.RestartRecordingRulesAsync(cameraService.Cameras).FailOnFaulted();
            }
        }

        public bool CanExecute(object parameter)
        {
            return cameraService.Cameras.Any();
        }

        private void UpdateViewModel(NtpSettings ntpSettings)
        {
            // The flags are copied only when all cameras agree; with a mix of default and custom
            // servers they keep the fresh view model's values.
            if (ntpSettings.IsAllCamerasUsingCustomNtp || ntpSettings.IsAllCamerasUsingDefaultNtp)
            {
                timeSettingsViewModel.IsDefaultNtp = ntpSettings.IsAllCamerasUsingDefaultNtp;
                timeSettingsViewModel.IsCustomNtp = ntpSettings.IsAllCamerasUsingCustomNtp;
                timeSettingsViewModel.IsAllSameCustomNtp = ntpSettings.IsAllCamerasUsingSameCustomNtp;
            }

            // Runs unless every camera uses the default server, so mixed setups also get a
            // suggested custom address.
            if (!ntpSettings.IsAllCamerasUsingDefaultNtp)
            {
                var ntpAddressValidator = new NtpAddressValidator();
                var customNtpAddress = ntpSettings.CustomNtpAddress.Trim();
                // Keeps only the first space-separated token: "  server1 server2 " trims to
                // "server1 server2" and then becomes "server1".
                customNtpAddress = customNtpAddress.Split(' ').First();

                // An address the validator rejects is dropped, and the custom address field keeps
                // the value the new view model started with.
                if (ntpAddressValidator.Validate(customNtpAddress))
                {
                    timeSettingsViewModel.CustomNtpAddress = customNtpAddress;
                }
            }
        }

        private void ShowErrorDialog(IEnumerable<Camera> camerasWithError)
        {
            viewService.ShowDialog<ErrorDialog>(host, errorDialogProvider(camerasWithError));
        }
    }
}
