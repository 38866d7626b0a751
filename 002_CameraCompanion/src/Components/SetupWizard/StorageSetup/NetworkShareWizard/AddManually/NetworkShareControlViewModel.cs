/*
 * Backs the wizard page where a user types a network share path and optional credentials, then
 * checks the share by asking the wizard's cameras to test it one at a time. The wizard first
 * passes in its cameras and whether manual entry applies through ApplyConfigurationResultAsync.
 * Moving forward runs the test unless the page is skipped. AppendConfigurationResult then copies
 * the share and credentials into the shared configuration. ShareTestStatus is the state that the
 * display properties read, so each change to it refreshes the whole page and its commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Telvonex.UI.Mvvm;
using Common.Help;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddManually
{
    public class NetworkShareControlViewModel : NetworkShareWizardPage, INetworkShareControlViewModel
    {
        /// <summary>
        /// Prepended to NetworkShareInfo.Address to build the admin page address stored in the
        /// configuration.
        /// </summary>
        private const string AddressPrefix = "http://";
        private readonly INetworkShareNameSetting shareNameSetting;
        private readonly INetworkShareTester networkShareTester;
        private readonly ICommandManagerService commandManagerService;
        private readonly NetworkSharePathValidator sharePathValidator;
        private IEnumerable<IWizardStorageCameraViewModel> camerasToTest;
        /// <summary>
        /// Stays false until NetworkSharePath is first assigned, and is passed as the second lambda
        /// to RegisterValidators alongside the path and its validator.
        /// </summary>
        private bool canValidateSharePath;

        public NetworkShareControlViewModel(INetworkShareNameSetting shareNameSetting,
            INetworkShareTester networkShareTester,
            ICommandManagerService commandManagerService)
        {
            this.shareNameSetting = shareNameSetting;
            this.networkShareTester = networkShareTester;
            this.commandManagerService = commandManagerService;

            // The same validator instance is reused by the NetworkShareInfo getter.
            sharePathValidator = new NetworkSharePathValidator();
            RegisterValidators(() => NetworkSharePath, () => canValidateSharePath, sharePathValidator);
        }

        public string NetworkSharePath
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                // Any edit makes the path eligible for validation and drops the previous test
                // result, so a pass or error text never stays on screen for a different path.
                canValidateSharePath = true;
                ResetStatus();
            }
        }

        public bool HasNetworkSharePath
        {
            get { return !string.IsNullOrEmpty(NetworkSharePath); }
        }

        public NetworkShareStatus ShareTestStatus
        {
            get { return Get<NetworkShareStatus>(); }
            set
            {
                Set(value);
                Telvonex.Core.Logging.Log.Info("ControlEvent - ShareTestStatus set to {0}", ShareTestStatus);
                // ProgressVisibility, IsNetworkShareInputEnabled, ShareTestStatusText,
                // ValidationTextVisibility and CanNavigateToPrevious are all computed from this
                // status, so every property is announced as changed.
                NotifyAllPropertiesChanged();
                // Asks the command manager service to requery commands so their enabled state
                // follows the new status.
                commandManagerService.InvalidateRequerySuggested();
            }
        }

        public string Password
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string UserName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public Visibility ProgressVisibility
        {
            get
            {
                // Hidden rather than Collapsed keeps the progress indicator's layout space, so the
                // page does not shift while a test starts or ends.
                return ShareTestStatus == NetworkShareStatus.Working
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }
        }

        public bool IsNetworkShareInputEnabled
        {
            get { return ShareTestStatus != NetworkShareStatus.Working; }
        }

        public bool IsUserNameFocused
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string ShareTestStatusText
        {
            get
            {
                // Default, Working and Canceled give empty text, which makes
                // ValidationTextVisibility collapse the message. Values not listed are logged and
                // also give empty text.
                switch (ShareTestStatus)
                {
                    default:
                        {
                            Telvonex.Core.Logging.Log.Error("Unknown share creation status: {0}", ShareTestStatus);
                            return string.Empty;
                        }
                    case NetworkShareStatus.Default:
                    case NetworkShareStatus.Working:
                    case NetworkShareStatus.Canceled:
                        return string.Empty;
                    case NetworkShareStatus.Ok:
                        return Properties.Resources.ShareTestStatus_TestPassed;
                    case NetworkShareStatus.GeneralError:
                        return Properties.Resources.ShareTestStatusAddManually_GeneralError;
                    case NetworkShareStatus.ContactError:
                        return Properties.Resources.ShareTestStatusAddManually_ContactError;
                    case NetworkShareStatus.MountError:
                        return Properties.Resources.ShareTestStatusAddManually_MountError;
                    case NetworkShareStatus.ReadError:
                        return Properties.Resources.ShareTestStatus_ReadError;
                    case NetworkShareStatus.WriteError:
                        return Properties.Resources.ShareTestStatus_WriteError;
                }
            }
        }

        public Visibility ValidationTextVisibility
        {
            get
            {
                return string.IsNullOrEmpty(ShareTestStatusText)
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        public NetworkShareInfo NetworkShareInfo
        {
            get
            {
                // Checks the path directly, whether or not canValidateSharePath has been set, and
                // yields null for any path the validator rejects.
                if (!sharePathValidator.Validate(NetworkSharePath))
                {
                    return null;
                }

                // The validator allows exactly two URI segments. For example, the path
                // \\nas01\backup gives host "nas01" and segments "/" and "backup", so Segments[1]
                // is the share name.
                var uri = new Uri(NetworkSharePath);
                return new NetworkShareInfo(
                    shareNameSetting.Value,
                    uri.Host,
                    uri.Segments[1],
                    UserName,
                    Password);
            }
        }

        public override HelpId HelpId
        {
            get { return HelpId.NetworkShareDialog; }
        }

        public override bool CanNavigateToPrevious
        {
            get { return ShareTestStatus != NetworkShareStatus.Working; }
        }

        public override async System.Threading.Tasks.Task<bool> OnNavigatingToNextAsync()
        {
            // The OR short-circuits, so a skipped page moves on without any share test.
            return IsSkipped || await TestNetworkShareAsync();
        }

        public override async System.Threading.Tasks.Task ApplyConfigurationResultAsync(
            NetworkShareWizardConfiguration configuration,
            bool navigatesToPrevious = false)
        {
            // Must run before OnNavigatingToNextAsync, because the test loop enumerates these
            // cameras.
            camerasToTest = configuration.WizardCameras;
            IsSkipped = !configuration.IsEnteringManually;

            await System.Threading.Tasks.Task.FromResult(0);
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            // Cleared on every call, including when the page is skipped or the path is invalid.
            configuration.StorageCameras = null;

            if (IsSkipped || NetworkShareInfo == null)
            {
                return;
            }

            configuration.CurrentNetworkShareInfo = NetworkShareInfo;
            configuration.CurrentNetworkShareAdminPageAddress = AddressPrefix + NetworkShareInfo.Address;
            configuration.DiscoveryPassword = Password;
            configuration.DiscoveryUserName = UserName;

            // Clears the result after it is stored, so returning to this page shows no stale
            // status.
            ResetStatus();
        }

        public void ResetStatus()
        {
            ShareTestStatus = NetworkShareStatus.Default;
        }

        protected override bool OnValidate()
        {
            // Blocks the page while the path is empty or a test is still running, in addition to
            // the base checks.
            return HasNetworkSharePath && ShareTestStatus != NetworkShareStatus.Working && base.OnValidate();
        }

        private async System.Threading.Tasks.Task<bool> TestNetworkShareAsync()
        {
            // Setting Working first disables input, shows progress and blocks going back until a
            // final status is set below.
            ShareTestStatus = NetworkShareStatus.Working;

            var statuses = new List<NetworkShareStatus>();

            // Cameras are tried in order and the first Ok ends the loop. If there are no cameras,
            // statuses stays empty and the result is GeneralError.
            foreach (var camera in camerasToTest)
            {
                var status = await
                    networkShareTester.TestShareAsync(NetworkShareInfo, camera.Camera, default(System.Threading.CancellationToken));

                statuses.Add(status);

                if (status == NetworkShareStatus.Ok)
                {
                    ShareTestStatus = NetworkShareStatus.Ok;
                    return true;
                }
            }

            ShareTestStatus = GetOutputStatus(statuses);
            return false;
        }

        /// <summary>
        /// Picks the most specific failure by fixed priority: MountError, then ContactError,
        /// WriteError and ReadError, and GeneralError otherwise. For example, [ReadError,
        /// ContactError] gives ContactError. A list holding only Canceled or GeneralError gives
        /// GeneralError.
        /// </summary>
        private static NetworkShareStatus GetOutputStatus(List<NetworkShareStatus> statuses)
        {
            if (statuses.Any(status => status == NetworkShareStatus.MountError))
            {
                return NetworkShareStatus.MountError;
            }
            if (statuses.Any(status => status == NetworkShareStatus.ContactError))
            {
                return NetworkShareStatus.ContactError;
            }
            if (statuses.Any(status => status == NetworkShareStatus.WriteError))
            {
                return NetworkShareStatus.WriteError;
            }
            if (statuses.Any(status => status == NetworkShareStatus.ReadError))
            {
                return NetworkShareStatus.ReadError;
            }
            return NetworkShareStatus.GeneralError;
        }
    }
}
