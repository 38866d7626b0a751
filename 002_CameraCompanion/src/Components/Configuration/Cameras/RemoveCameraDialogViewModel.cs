/*
 * A dialog view model for removing a camera, with options to stop its recordings or to delete them
 * from its network share. Deleting recordings needs share credentials. OnOk first checks them
 * behind a progress dialog and maps the result into Status, which drives the warning text and its
 * visibility. It then asks the user to confirm, and finally runs the removal behind a second
 * progress dialog. After a successful removal with deletion, the share is reconfigured in the
 * background for the cameras whose storage settings use the same path. RemoveConfirmation only
 * pairs a confirmation flag with removal options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using Telvonex.Vapix;
using Telvonex.Web;
using global::Common.Help;
using CameraCompanion.Components.Progress;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Automatic;
using CameraCompanion.Controls;
using CameraCompanion.Properties;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage;

namespace CameraCompanion.Components.Configuration.Cameras
{
    internal class RemoveCameraDialogViewModel : HelpEnabledDialogViewModelBase, IRemoveCameraDialogViewModel
    {
        private readonly IProgressService progressService;
        private readonly IRemoveCameraService removeCameraService;
        private readonly INasService nasService;
        private readonly ICameraSettingsControlViewModel settingsViewModel;
        private readonly IViewService viewService;
        private readonly RemovableCamera cameraToRemove;
        /// <summary>
        /// Gates the user name validator. It stays false until UserName is assigned, and it is
        /// reset when deletion is unchecked, so an untouched or cleared field shows no error.
        /// </summary>
        private bool canValidateUserName;

        public RemoveCameraDialogViewModel(
            IHelpService helpService,
            IProgressService progressService,
            IRemoveCameraService removeCameraService,
            INasService nasService,
            ICameraSettingsControlViewModel settingsViewModel,
            IViewService viewService,
            RemovableCamera cameraToRemove)
            : base(HelpId.RemoveCameraDialog, helpService)
        {
            Parameter.RequiresNotNull(cameraToRemove);

            this.progressService = progressService;
            this.removeCameraService = removeCameraService;
            this.nasService = nasService;
            this.settingsViewModel = settingsViewModel;
            this.viewService = viewService;
            this.cameraToRemove = cameraToRemove;
            Status = NasAutomaticConfigurationStatus.Ok;

            // The validator runs only while canValidateUserName is true.
            RegisterValidators(() => UserName, () => canValidateUserName, new AutoNetworkStorageUserNameValidator());
        }

        public string RemoveMessage
        {
            get
            {
                return Resources.CameraSettings_RemoveCamera.FormatUI(cameraToRemove.Camera.Name);
            }
        }

        public string WarningText
        {
            get
            {
                // Every status other than AuthenticationError gives the communication error text;
                // WarningVisibility decides whether it is shown at all.
                return Status == NasAutomaticConfigurationStatus.AuthenticationError ? Resources.NetworkShareAutoConfig_AuthenticationError : Resources.NetworkShareAutoConfig_CommunicationError;
            }
        }

        public Visibility WarningVisibility
        {
            get
            {
                // The warning is visible for AuthenticationError, for CommunicationError, and for
                // whatever value the enum defaults to; any other status collapses it.
                if (Status != NasAutomaticConfigurationStatus.AuthenticationError &&
                    Status != NasAutomaticConfigurationStatus.CommunicationError &&
                    Status != default(NasAutomaticConfigurationStatus))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool IsStopRecordingsChecked
        {
            get
            {
                // Deleting recordings implies stopping them. While deletion is checked this reads
                // true whatever flag was stored, and IsStopRecordingsOptionEnabled turns the
                // checkbox off.
                return IsRemoveRecordingsChecked || Get<bool>();
            }
            set
            {
                Set(value);
            }
        }

        public bool IsRemoveRecordingsChecked
        {
            get
            {
                return Get<bool>();
            }
            set
            {
                // Unchecking deletion clears the credentials, turns validation off and resets
                // Status before the new value is stored. This way the refreshed views never show a
                // stale login error.
                if (!value)
                {
                    UserName = string.Empty;
                    Password = string.Empty;
                    // Must come after the UserName assignment, because the UserName setter sets
                    // the flag back to true.
                    canValidateUserName = false;
                    Status = NasAutomaticConfigurationStatus.Ok;
                }

                Set(value);
                // LoginVisibility, IsStopRecordingsChecked and IsStopRecordingsOptionEnabled all
                // derive from this flag, so every binding is refreshed.
                NotifyAllPropertiesChanged(); // Updates live status views
            }
        }

        public bool IsStopRecordingsOptionAvailable
        {
            get
            {
                return cameraToRemove.HasActiveRecordings && IsCameraConfigurable;
            }
        }

        public bool IsStopRecordingsOptionEnabled
        {
            get
            {
                return !IsRemoveRecordingsChecked && IsCameraConfigurable;
            }
        }

        public bool IsRemoveRecordingsOptionAvailable
        {
            get
            {
                return CanRemoveRecordings(cameraToRemove);
            }
        }

        public Visibility LoginVisibility
        {
            get
            {
                if (!IsRemoveRecordingsChecked)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string UserName
        {
            get
            {
                return Get<string>();
            }
            set
            {
                // Any assignment turns validation on, including the first edit by the user.
                canValidateUserName = true;
                Set(value);
            }
        }

        public string Password
        {
            get
            {
                return Get<string>();
            }
            set
            {
                Set(value);
            }
        }

        public NasAutomaticConfigurationStatus Status
        {
            get
            {
                return Get<NasAutomaticConfigurationStatus>();
            }
            private set
            {
                Set(value);
                // WarningText and WarningVisibility are computed from Status, so a status change
                // must refresh all bindings.
                NotifyAllPropertiesChanged(); // To make status views show correct contents
            }
        }

        private bool IsCameraConfigurable
        {
            get
            {
                // The camera is looked up in the settings list by serial number. It counts as not
                // configurable when it is missing there, has no status view model, or is in the
                // Error or Loading state.
                var cameraConfigurationViewModel = settingsViewModel.Cameras.FirstOrDefault(x => x.Camera.SerialNumber == cameraToRemove.Camera.SerialNumber);

                return cameraConfigurationViewModel != null &&
                    cameraConfigurationViewModel.StatusViewModel != null &&
                    cameraConfigurationViewModel.StatusViewModel.Status != global::CameraCompanion.Configuration.ConfigurationTasks.ConfigurationStatus.Error &&
                    cameraConfigurationViewModel.StatusViewModel.Status != global::CameraCompanion.Configuration.ConfigurationTasks.ConfigurationStatus.Loading;
            }
        }

        protected override bool OnOk()
        {
            // Runs in this order: credential check, then confirmation, then removal. Returning
            // false at either of the first two steps leaves the dialog open so the user can
            // correct or cancel.
            if (!ValidateNasCredentialsResult())
            {
                return false;
            }

            if (IsRemoveRecordingsChecked && !ConfirmsRemoveRecordings())
            {
                return false;
            }

            string progressMessage = IsRemoveRecordingsChecked ? Resources.RemoveCamera_RemovingCameraAndRecordings : Resources.RemoveCamera_RemovingCamera;

            // The removal task is created before the progress dialog receives it, and its outcome
            // is read only after that call returns.
            var task = RemoveCameraAsync(CancellationToken.None);
            progressService.ShowProgressDialog(this, task, Resources.RemoveCamera_RemovingCameraTitle, progressMessage, Resources.RemoveCamera_RemoveCameraFailed);

            // IsFaulted is tested first because reading Result on a faulted task would rethrow its
            // exception.
            return !task.IsFaulted && task.Result;
        }

        private bool ConfirmsRemoveRecordings()
        {
            // Wait for confirmation so that this dialog isn't closed if the user
            // decides not to continue.
            MessageBoxResult result = viewService.ShowMessageBox(this, Resources.RemoveCamera_OtherCamerasWhenRemovingWarning.FormatUI(), 
                Resources.RemoveCamera_RemoveRecordings, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            if (result == MessageBoxResult.No)
            {
                return false;
            }

            return true;
        }

        private bool ValidateNasCredentialsResult()
        {
            // Without deletion no share access is needed, so the check passes at once.
            if (!IsRemoveRecordingsChecked)
            {
                return true;
            }

            var task = ValidateNasCredentialsAsync();
            progressService.ShowProgressDialog(this, task, Resources.RemoveCamera_LoggingIn, Resources.RemoveCamera_AccessingNas);

            // Each result that is not Success sets an error status and returns false. Setting
            // Status refreshes the warning through its setter.
            switch (task.Result)
            {
                case NasCommunicationResult.Success:
                    Status = NasAutomaticConfigurationStatus.Ok;
                    return true;
                case NasCommunicationResult.InvalidCredentialsError:
                    Status = NasAutomaticConfigurationStatus.AuthenticationError;
                    return false;
                case NasCommunicationResult.CommunicationError:
                    Status = NasAutomaticConfigurationStatus.CommunicationError;
                    return false;
                default:
                    Status = NasAutomaticConfigurationStatus.Unknown;
                    return false;
            }
        }

        private async Task<NasCommunicationResult> ValidateNasCredentialsAsync()
        {
            // The host is derived from the camera's stored share path; the same derivation is used
            // for removal and reconfiguration.
            string hostname = cameraToRemove.NetworkSharePath.ToHost();
            return await nasService.ValidateCredentialsAsync(GetNetworkCredential(), hostname, CancellationToken.None);
        }

        private async Task<bool> RemoveCameraAsync(CancellationToken ct)
        {
            // The share information is built even when only stopping recordings. In that case the
            // credentials are whatever the cleared fields hold, normally empty strings.
            var cameraNasInfo = new CameraNasInfo(cameraToRemove.Camera.SerialNumber, GetNetworkCredential(), cameraToRemove.NetworkSharePath.ToShareName(), cameraToRemove.NetworkSharePath.ToHost());
            var removeCameraOptions = new RemoveCameraOptions(IsStopRecordingsChecked, IsRemoveRecordingsChecked, cameraNasInfo);

            bool result = await RemoveCameraAsync(removeCameraOptions, ct);
            // Reconfiguration follows only a successful removal that also deleted recordings. It
            // is not awaited, so the dialog result does not depend on it.
            if (result && IsRemoveRecordingsChecked)
            {
                // We don't need to wait for this, let it happen in the background
                ReconfigureNasAsync(ct).FailOnFaulted();
            }

            return result;
        }

        private async Task<bool> RemoveCameraAsync(RemoveCameraOptions removeCameraOptions, CancellationToken ct)
        {
            try
            {
                // WebException and VapixException show an error box and report failure.
                // TelvonexWebException is only logged and falls through to return true, so the
                // removal still counts as successful.
                return await removeCameraService.RemoveCameraAsync(cameraToRemove.Camera, removeCameraOptions, ct);
            }

            catch (WebException e)
            {
                Log.Warn("Failed to remove recordings because NAS could not be contacted. {0}", e);
                ShowErrorMessage(Resources.RemoveCamera_RemovingCameraTitle, Resources.RemoveCamera_RemoveCameraFailedToRemoveRecordings); 
                return false;
            }

            catch (VapixException e)
            {
                Log.Warn("Failed to remove recordings because camera could not be contacted. {0}", e);
                ShowErrorMessage(Resources.RemoveCamera_RemovingCameraTitle, Resources.RemoveCamera_RemoveCameraFailedToRemoveRecordings);
                return false;
            }

            // This is a common exception when Camera Companion is not logged in to SolmeBex.
            catch (TelvonexWebException e)
            {
                Log.Warn("Error synchronizing site information with SolmeBex after camera removal. {0}", e);
            }

            return true;
        }

        private void ShowErrorMessage(string title, string errorMessage)
        {
            // The box uses OK only and the Hand icon; it is shown over this dialog.
            viewService.ShowMessageBox(this, errorMessage, title, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private async Task ReconfigureNasAsync(CancellationToken ct)
        {
            // Gathers the cameras configured for the same share path as the removed camera, each
            // carrying the current dialog credentials.
            var cameraNasInfos = GetCameraNasInfos();

            // An empty list means there is nothing to reconfigure, and the NAS is not contacted.
            if (cameraNasInfos == null || !cameraNasInfos.Any())
            {
                return;
            }

            var nasConfiguration = await nasService.BuildNasConfigurationAsync(cameraToRemove.NetworkSharePath.ToHost(), GetNetworkCredential(), cameraToRemove.NetworkSharePath.ToShareName(), cameraNasInfos, ct);
            // A configuration that could not be built successfully is silently dropped; this
            // background path reports no error.
            if (nasConfiguration.NasCommunicationResult != NasCommunicationResult.Success)
            {
                return;
            }

            await nasService.ConfigureNasAsync(nasConfiguration, ct);
        }

        private IEnumerable<CameraNasInfo> GetCameraNasInfos()
        {
            var camerasWithSpecifiedNas = GetCamerasWithSpecifiedNas(cameraToRemove.NetworkSharePath);

            // Efficiency doesn't really matter much in this context
            var result = camerasWithSpecifiedNas.Select(camera => new CameraNasInfo(camera.SerialNumber, GetNetworkCredential(), cameraToRemove.NetworkSharePath.ToShareName(), string.Empty, false)).ToList();

            return result;
        }

        private IEnumerable<Camera> GetCamerasWithSpecifiedNas(string networkSharePath)
        {
            // Efficiency doesn't really matter much in this context
            var camerasWithSpecifiedNas = settingsViewModel.Cameras
                .Where(viewModel => viewModel.StorageSettingsViewModel.NetworkSharePath == networkSharePath)
                .Select(viewModel => viewModel.Camera);

            // Share paths are compared with plain string equality, which is case sensitive. The
            // query is materialized so callers get a fixed snapshot.
            return camerasWithSpecifiedNas.ToList();
        }

        private bool CanRemoveRecordings(RemovableCamera camera)
        {
            // WE CAN REMOVE RECORDINGS IF

            // Can't do this for multiplex systems
            var vm = settingsViewModel.Cameras.FirstOrDefault(c => c.Camera.SerialNumber == camera.Camera.SerialNumber);
            if (vm != null)
            {
                // Multi-view and multi-port devices never allow deletion. If the camera has no
                // view model in the list, this check is skipped.
                if (vm.IsMultipleViewDevice || vm.IsMultiplePortDevice)
                {
                    return false;
                }
            }

            // Only if camera stores to an auto configurable NAS...
            if (!camera.IsStoringToAutoConfigurableNas)
            {
                return false;
            }

            // ...and is the sole camera using this NAS
            var camerasWithSpecifiedNas = GetCamerasWithSpecifiedNas(camera.NetworkSharePath);
            // The check passes only when this serial number appears exactly once among the cameras
            // using the path. For example, if the list has no camera with that path and serial,
            // the count is 0 and deletion is not offered.
            return camerasWithSpecifiedNas.Count(c => c.SerialNumber == camera.Camera.SerialNumber) == 1;
        }

        private NetworkCredential GetNetworkCredential()
        {
            // A fresh credential is built from the current field values on each call, so later
            // edits are picked up.
            return new NetworkCredential(UserName, Password);
        }

        private bool CanValidateUserName()
        {
            return canValidateUserName;
        }
    }

    /// <summary>
    /// Holds whether the removal was confirmed together with the options to apply. Both values are
    /// set only through the constructor.
    /// </summary>
    public class RemoveConfirmation
    {
        public RemoveConfirmation(bool isRemoveConfirmed, RemoveCameraOptions removeCameraOptions)
        {
            IsRemoveConfirmed = isRemoveConfirmed;
            RemoveCameraOptions = removeCameraOptions;
        }

        public bool IsRemoveConfirmed
        {
            get;
            private set;
        }

        public RemoveCameraOptions RemoveCameraOptions
        {
            get;
            private set;
        }
    }
}
