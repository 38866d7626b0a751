/*
 * Runs the camera install when the last wizard page receives the configuration, and tracks its
 * progress. ApplyConfigurationResult starts InstallAsync once. InstallAsync filters the cameras
 * that need installing, fetches their updatable firmware products, and then calls the install
 * service with ReportStatus as the progress callback and the skip token. ReportStatus moves the
 * five InstallationSteps forward as statuses arrive. When the install ends, whether by success or
 * by exception, the finally block settles every step and sets IsInstallDone, which enables Close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Common.Help;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;

namespace CameraCompanion.Components.SetupWizard.Finish
{
    /// <summary>
    /// The last page of a wizard: installs the cameras chosen (with the storage chosen for them) (firmware, then the install sequence of each camera) and
    /// shows how far each step has come and which cameras failed. It cannot go back; Close ends the wizard once the
    /// install is over, and with no camera to install the wizard ends at once.
    /// </summary>
    internal class FinishControlViewModel : WizardPageViewModelBase, IFinishControlViewModel
    {
        private readonly Action navigateToNextPageAction;
        private readonly IInstallService installService;
        private readonly IFirmwareListService firmwareListService;
        /// <summary>
        /// Cancelled only by the skip command on the Download step; its token is passed to the
        /// install service and not to the firmware lookup.
        /// </summary>
        private readonly CancellationTokenSource skipDownload = new CancellationTokenSource();
        /// <summary>
        /// Null until the first ApplyConfigurationResult, and then the guard that lets the install
        /// start only once.
        /// </summary>
        private Task installTask;

        public FinishControlViewModel(Action navigateToNextPageAction, IInstallService installService, IFirmwareListService firmwareListService)
        {
            this.navigateToNextPageAction = navigateToNextPageAction;
            this.installService = installService;
            this.firmwareListService = firmwareListService;

            FailedCameras = new List<WizardCamera>();
            // The order matters, because ReportStatus walks this list from the top and closes
            // earlier steps when a later step's status arrives. Only the Download step gets a skip
            // command.
            InstallationSteps = new ObservableCollection<IProgressStep>
            {
                Step(Resources.FinishControlViewModel_DownloadStep, InstallationStatus.Download, new RelayCommand(SkipDownload)),
                Step(Resources.FinishControlViewModel_UpLoadStep, InstallationStatus.Upload, null),
                Step(Resources.FinishControlViewModel_RestartStep, InstallationStatus.Restarting, null),
                Step(Resources.FinishControlViewModel_Formatting, InstallationStatus.FormatSdCard, null),
                Step(Resources.FinishControlViewModel_ConfigureStep, InstallationStatus.Configuration, null)
            };
        }

        public IList<WizardCamera> FailedCameras
        {
            get { return Get<IList<WizardCamera>>(); }
            private set { Set(value); }
        }

        public ObservableCollection<IProgressStep> InstallationSteps { get; private set; }

        public bool IsInstalling
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        public bool IsInstallDone
        {
            get { return Get<bool>(); }
            private set
            {
                Set(value);
                OnPropertiesChanged(() => CanNavigateToNext);
            }
        }

        /// <summary>
        /// Close stays disabled until the install has ended, whether or not it succeeded.
        /// </summary>
        public override bool CanNavigateToNext
        {
            get { return IsInstallDone; }
        }

        public override bool CanNavigateToPrevious
        {
            // Going back is never allowed, and the setter ignores any value.
            get { return false; }
            set { }
        }

        public override HelpId HelpId
        {
            get { return HelpId.FinishPage; }
        }

        /// <summary>
        /// The install, started when the page is shown; done once it has ended.
        /// </summary>
        public Task InstallTask
        {
            // Returns a completed task before the install has started, so awaiting it then does
            // not wait.
            get { return installTask ?? Task.CompletedTask; }
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult)
        {
            // Showing the page again does not start a second install.
            if (installTask != null)
            {
                return;
            }

            installTask = InstallAsync(configurationResult);
            installTask.FailOnFaulted();
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
        }

        private async Task InstallAsync(ConfigurationResult configurationResult)
        {
            // Cameras already installed or added from another site are left out. For example,
            // three added cameras of which one is already installed give two to install.
            var cameras = configurationResult.AddedCameras.Where(c => !c.IsAlreadyInstalled && !c.IsAddedFromOtherSite).ToList();
            if (!cameras.Any())
            {
                Log.Info("No cameras to install");
                // The done flag is set before the wizard moves on, so CanNavigateToNext is already
                // true. The steps stay NotStarted because this return comes before the try block.
                IsInstallDone = true;
                navigateToNextPageAction();
                return;
            }

            IsInstalling = true;
            try
            {
                // The firmware lookup is given no cancellation, so the skip command cannot
                // interrupt it.
                var products = await firmwareListService.GetUpdateableProductsAsync(cameras, CancellationToken.None);
                var installCameras = cameras.Select(ToInstallCamera).ToList();

                var result = await installService.InstallCamerasAsync(installCameras, configurationResult.Password, products, ReportStatus, skipDownload.Token);

                // Failed cameras are matched back to the wizard cameras by serial number, so the
                // page can list them with their wizard data.
                FailedCameras = cameras
                    .Where(camera => result.FailedCameras.Any(failed => failed.SerialNumber == camera.SerialNumber))
                    .ToList();
                Log.Info("Install done, {0} of {1} camera(s) failed", FailedCameras.Count, cameras.Count);
            }
            finally
            {
                foreach (var step in InstallationSteps)
                {
                    // Runs even if the install throws. Steps still NotStarted become Skipped and
                    // every other step becomes Done, so no step stays Ongoing.
                    step.Status = step.Status == ProgressStepStatus.NotStarted ? ProgressStepStatus.Skipped : ProgressStepStatus.Done;
                }

                IsInstalling = false;
                IsInstallDone = true;
            }
        }

        /// <summary>
        /// Statuses are expected in the list's order. For example, with Download Ongoing, a
        /// Restarting report marks Download Done, Upload (never reported) Skipped and Restarting
        /// Ongoing, and then stops, leaving the later steps untouched.
        /// </summary>
        private void ReportStatus(InstallationStatus status, InstallCamera camera)
        {
            Log.Info("Install status {0} for {1}", status, camera);

            if (status == InstallationStatus.DownloadCanceled)
            {
                // A cancelled download marks only its own step, and the next reported status moves
                // on from there.
                InstallationSteps.First(s => s.InstallationStatus == InstallationStatus.Download).Status = ProgressStepStatus.Skipped;
                return;
            }

            // Done is not one of the steps; the final settling of steps is left to the finally
            // block in InstallAsync.
            if (status == InstallationStatus.Done)
            {
                return;
            }

            foreach (var step in InstallationSteps)
            {
                if (step.InstallationStatus == status)
                {
                    step.Status = ProgressStepStatus.Ongoing;
                    return;
                }

                if (step.Status == ProgressStepStatus.Ongoing)
                {
                    step.Status = ProgressStepStatus.Done;
                }
                else if (step.Status == ProgressStepStatus.NotStarted)
                {
                    step.Status = ProgressStepStatus.Skipped;
                }
            }
        }

        private void SkipDownload()
        {
            Log.Info("ControlEvent - Skip firmware download");
            skipDownload.Cancel();
        }

        private static IProgressStep Step(string text, InstallationStatus status, RelayCommand skipDownloadCommand)
        {
            return new ProgressStep(new ProgressStepParameters(text, status, skipDownloadCommand));
        }

        private static InstallCamera ToInstallCamera(WizardCamera camera)
        {
            // Copies the wizard camera's connection, credential, storage and tilt choices into the
            // form the install service takes.
            return new InstallCamera(camera.Address, camera.Port, camera.SerialNumber, camera.Credentials, camera.VideoSourceIndex,
                camera.ModelName, camera.IsMultiplePortDevice, camera.IsMultipleViewDevice)
            {
                StorageToUse = camera.StorageToUse,
                ShareToInstall = camera.ShareToInstall,
                TiltOrientation = camera.TiltOrientation
            };
        }
    }
}
