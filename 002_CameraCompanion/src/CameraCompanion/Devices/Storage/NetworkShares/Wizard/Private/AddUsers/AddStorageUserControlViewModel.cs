/*
 * A wizard page collects network share credentials for a set of cameras and validates that at
 * least one camera can use the share. It turns each wizard camera into a per-camera view model
 * through the injected provider, handing each one this page's duplicate check and update callback
 * in a StorageCameraInformation. Those view models report test results back through UpdateCameras,
 * which changes status, credentials and selection and then calls updateAction. Camera
 * configuration updates are observed and kept per camera, so duplicate checks can compare against
 * shares that are already configured. A separate rule rejects user names made only of whitespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Threading;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using Common.Help;
using CameraCompanion.Components.SetupWizard.StorageSetup;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddUsers;

namespace CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.AddUsers
{
    /// <summary>
    /// View model for add network share users.
    /// </summary>
    /// <seealso cref="CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.NetworkShareWizardPage" />
    /// <seealso cref="CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.AddUsers.IAddStorageUserControlViewModel" />
    /// <seealso cref="CameraCompanion.Configuration.ConfigurationTasks.ICameraConfigurationObserver" />
    internal class AddStorageUserControlViewModel : NetworkShareWizardPage, IAddStorageUserControlViewModel, ICameraConfigurationObserver
    {
        /// <summary>
        /// Called at the end of every UpdateCameras call, whatever the reported status. The
        /// constructor requires it to be non-null.
        /// </summary>
        private readonly Action updateAction;
        /// <summary>
        /// Factory that turns a StorageCameraInformation into a per-camera view model. It is only
        /// used in GetStorageCameras and is not null-checked.
        /// </summary>
        private readonly Func<StorageCameraInformation, IStorageCameraControlViewModel> provider;
        /// <summary>
        /// Holds the latest configuration for each camera id, filled by CameraConfigurationUpdated
        /// and read by CheckDuplicates.
        /// </summary>
        private readonly IList<CameraConfiguration> configurations;

        public AddStorageUserControlViewModel(Action updateAction, Func<StorageCameraInformation, IStorageCameraControlViewModel> provider, ICameraService cameraService, ICameraConfigurationService cameraConfigurationService)
        {
            // Only updateAction is checked; provider and both services are used without a null
            // check.
            Parameter.RequiresNotNull(updateAction, nameof(updateAction));

            this.updateAction = updateAction;
            this.provider = provider;
            this.configurations = new List<CameraConfiguration>();

            // Starts as an empty list, so the SelectedShare setter, Cancel and validation can
            // enumerate it before ApplyConfigurationResultAsync assigns real cameras.
            StorageCameras = new List<IStorageCameraControlViewModel>();

            // Registration happens once, for the cameras listed by the service at construction
            // time.
            foreach (var c in cameraService.Cameras)
            {
                cameraConfigurationService.RegisterConfigurationObserver(c, this);
            }
        }

        /// <summary>
        /// Gets the storage cameras.
        /// </summary>
        /// <value>
        /// The storage cameras.
        /// </value>
        public IEnumerable<IStorageCameraControlViewModel> StorageCameras { get; private set; }

        /// <summary>
        /// Gets or sets the selected storage camera.
        /// </summary>
        /// <value>
        /// The selected storage camera.
        /// </value>
        public IStorageCameraControlViewModel SelectedStorageCamera
        {
            get { return Get<IStorageCameraControlViewModel>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the selected share info.
        /// </summary>
        /// <value>
        /// The selected share info.
        /// </value>
        public NetworkShareInfo SelectedShare
        {
            get { return Get<NetworkShareInfo>(); }
            set
            {
                Set(value);
                // A new share is pushed to every camera and their credentials are cleared, so
                // credentials typed for the previous share do not carry over. Afterwards the first
                // camera is selected, or null if the list is empty.
                foreach (var storageCamera in this.StorageCameras)
                {
                    storageCamera.ShareDeviceInfo = value;
                    storageCamera.ClearCredentials();
                }

                SelectedStorageCamera = this.StorageCameras.FirstOrDefault();
            }
        }

        #region NetworkShareWizardPage Members

        public override HelpId HelpId => HelpId.NetworkShare_AddUsers;

        /// <summary>
        /// Applies the specified configuration result by loading the selected values.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="navigatesToPrevious">if set to <c>true</c> [navigates to previous].</param>
        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            // When the wizard runs as an automatic installation, this page is marked as skipped.
            IsSkipped = configuration.IsAutomaticInstallation;

            // Without a camera list in the configuration, fresh view models are built.
            // StorageCameras is assigned before SelectedShare so the setter pushes the share to
            // the new list and selects its first camera.
            if (configuration.StorageCameras == null)
            {
                StorageCameras = GetStorageCameras(configuration.WizardCameras);
                SelectedShare = new NetworkShareInfo(configuration.CurrentNetworkShareInfo.NiceName, configuration.CurrentNetworkShareInfo.Address,
                    configuration.CurrentNetworkShareInfo.ShareName);
            }
            else
            {
                // The share is replaced only when the share name or address differs, so a change
                // in NiceName alone keeps the entered credentials. The setter acts on the list the
                // page currently holds, which the next step then replaces with the configuration's
                // list.
                if (SelectedShare.ShareName != configuration.CurrentNetworkShareInfo.ShareName || SelectedShare.Address != configuration.CurrentNetworkShareInfo.Address)
                {
                    SelectedShare = new NetworkShareInfo(configuration.CurrentNetworkShareInfo.NiceName, configuration.CurrentNetworkShareInfo.Address,
                    configuration.CurrentNetworkShareInfo.ShareName);
                }

                StorageCameras = configuration.StorageCameras;
            }

            // Snapshot fetches are started without being awaited, and the method returns an
            // already completed task.
            if (StorageCameras != null)
            {
                foreach (var storageCamera in this.StorageCameras)
                {
                    storageCamera.FetchSnapshotAsync();
                }
            }
            return TaskBuilder.FromIsCompleted();
        }

        /// <summary>
        /// Appends the configuration result by updating the last given values.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            // Stores the current list so that a later ApplyConfigurationResultAsync takes the
            // reuse branch instead of rebuilding the view models.
            configuration.StorageCameras = StorageCameras;
        }

        /// <summary>
        /// Cancels this page.
        /// </summary>
        public override void Cancel()
        {
            foreach (var storageCameraViewModel in this.StorageCameras)
            {
                // Each camera's cancel command runs with a null parameter.
                storageCameraViewModel.CancelCommand.Execute(null);
            }
        }

        #endregion

        #region ICameraConfigurationObserver Members

        /// <summary>
        /// Adds a new configuration or replaces the existing one for the same camera.
        /// </summary>
        /// <param name="cameraConfiguration">The replaced configuration.</param>
        public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
        {
            // Entries are matched by Camera.Id, so there is one entry per camera. A second update
            // for id 7 overwrites the first at the same index instead of adding another entry.
            var configuration = configurations.FirstOrDefault(c => c.Camera.Id == cameraConfiguration.Camera.Id);

            if (configuration == null)
            {
                configurations.Add(cameraConfiguration);
                return;
            }

            configurations[configurations.IndexOf(configuration)] = cameraConfiguration;
        }

        #endregion

        #region NavigationValidationPage Members

        protected override bool OnValidate()
        {
            // Because of short-circuit evaluation, base validation only runs when at least one
            // camera has status Ok.
            return IsAnyUserAssigned() && base.OnValidate();
        }

        #endregion

        private bool IsAnyUserAssigned()
        {
            // An empty camera list returns false, so the page cannot validate.
            return this.StorageCameras.Any(camera => camera.ShareTestStatus == NetworkShareStatus.Ok);
        }

        private bool CheckDuplicates(NetworkShareInfo info)
        {
            // A duplicate is either any camera on this page with the same user name, at any
            // address, or an observed configuration whose share has the same user name and the
            // same address. For example, if a configuration holds user "rec" at address A, then
            // "rec" at A is a duplicate and "rec" at B is not, unless a page camera already uses
            // "rec". The string comparisons are ordinal and case-sensitive.
            return StorageCameras.Any(camera => camera.ShareDeviceInfo.UserName == info.UserName) ||
                   configurations.Any(c => c.SelectedStorageConfiguration != null && c.SelectedStorageConfiguration.NetworkShare != null
                                        && c.SelectedStorageConfiguration.NetworkShare.UserName == info.UserName
                                        && c.SelectedStorageConfiguration.NetworkShare.Address == info.Address);
        }

        private IEnumerable<IStorageCameraControlViewModel> GetStorageCameras(IEnumerable<IWizardStorageCameraViewModel> wizardStorageCameras)
        {
            // Every wizard camera gets its own StorageCameraInformation bound to this page's
            // CheckDuplicates and UpdateCameras, which is how the per-camera view models call back
            // into the page.
            var list = new List<IStorageCameraControlViewModel>();
            foreach (var wizardStorageCameraViewModel in wizardStorageCameras)
            {
                var storageCameraInformation = new StorageCameraInformation(wizardStorageCameraViewModel, CheckDuplicates, UpdateCameras);
                list.Add(provider(storageCameraInformation));
            }

            return list;
        }

        /// <summary>
        /// Callback from a per-camera view model. First the reported status is set on every camera
        /// with a matching serial number, then the status decides how the share info is stored.
        /// </summary>
        private void UpdateCameras(string serialNumber, NetworkShareInfo info, NetworkShareStatus status)
        {
            foreach (var storageCamera in this.StorageCameras)
            {
                if (storageCamera.SerialNumber == serialNumber)
                {
                    storageCamera.ShareTestStatus = status;
                }
            }

            // While a test is Working, the selection moves on to the next camera still needing
            // credentials. Then the camera under test gets the full info, including user name and
            // password.
            if (status == NetworkShareStatus.Working)
            {
                SelectNextCamera();
                foreach (var storageCamera in this.StorageCameras)
                {
                    if (storageCamera.SerialNumber == serialNumber)
                    {
                        storageCamera.ShareDeviceInfo = info;
                        storageCamera.UserName = info.UserName;
                        storageCamera.Password = info.Password;
                    }
                }
            }
            else if (status == NetworkShareStatus.Untested)
            {
                foreach (var storageCamera in this.StorageCameras)
                {
                    if (storageCamera.SerialNumber == serialNumber)
                    {
                        storageCamera.ShareDeviceInfo = info;
                        storageCamera.ClearCredentials();
                    }
                }
            }
            else if (status != NetworkShareStatus.Ok)
            {
                var info1 = new NetworkShareInfo(info.NiceName, info.Address, info.ShareName);
                foreach (var storageCamera in this.StorageCameras)
                {
                    if (storageCamera.SerialNumber == serialNumber)
                    {
                        storageCamera.ShareDeviceInfo = info1;
                    }
                }
            }

            // Runs for every status, including Ok.
            updateAction();
        }

        private void SelectNextCamera()
        {
            // The index is -1 when nothing is selected or the selection is not in the list, so the
            // first search then considers every camera.
            var selectedStorageCameraIndex = this.StorageCameras.ToList().IndexOf(SelectedStorageCamera);
            // Finds the first camera after the selection whose status is neither Ok nor Working.
            // With [A Ok, B selected, C Untested, D failed], C is chosen.
            var nextStorageCamera = this.StorageCameras.FirstOrDefault(c => c.ShareTestStatus != NetworkShareStatus.Ok &&
            c.ShareTestStatus != NetworkShareStatus.Working && this.StorageCameras.ToList().IndexOf(c) > selectedStorageCameraIndex);
            if (nextStorageCamera == null)
            {
                // Wraps around to the start when no suitable camera follows the selection. If none
                // qualifies at all, the selection stays unchanged.
                nextStorageCamera = this.StorageCameras.FirstOrDefault(c => c.ShareTestStatus != NetworkShareStatus.Ok && c.ShareTestStatus != NetworkShareStatus.Working);
            }
            if (nextStorageCamera != null)
            {
                SelectedStorageCamera = nextStorageCamera;
                // Sets the focus flag on the newly selected camera's user name field.
                SelectedStorageCamera.IsUserNameFocused = true;
            }
        }
    }

    /// <summary>
    /// A rule validating user names for network shares.
    /// </summary>
    internal class NetworkShareUserNameValidator : IValidationRule
    {
        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>
        /// The error message on validation failure.
        /// </value>
        public string ErrorMessage => Resources.AddNetworkShare_WhitespaceName;

        #region Implementation of IValidationRule

        /// <summary>
        /// Validates the specified object.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>True</c> if the object is validated; <c>false</c> otherwise.</returns>
        public bool Validate(object value)
        {
            var name = (string) value;
            // Null and empty names pass, since only whitespace-only names fail: "  " is rejected
            // and " a " is accepted. A non-string value makes the cast throw InvalidCastException.
            return string.IsNullOrEmpty(name) || !name.All(char.IsWhiteSpace);
        }

        #endregion
    }

    /// <summary>
    /// Holds fields necessary for initializing metadata/rule-containing view model.
    /// </summary>
    internal class StorageCameraInformation
    {
        /// <summary>
        /// Packages a wizard camera together with the page's duplicate check and update callback,
        /// passed to the provider as one argument.
        /// </summary>
        private readonly IWizardStorageCameraViewModel wizardStorageCameraViewModel;
        private readonly Func<NetworkShareInfo, bool> checkForDuplicates;
        private readonly Action<string, NetworkShareInfo, NetworkShareStatus> reportUpdates;

        public StorageCameraInformation(IWizardStorageCameraViewModel wizardStorageCameraViewModel, Func<NetworkShareInfo, bool> checkForDuplicates,
            Action<string, NetworkShareInfo, NetworkShareStatus> reportUpdates)
        {
            this.wizardStorageCameraViewModel = wizardStorageCameraViewModel;
            this.checkForDuplicates = checkForDuplicates;
            this.reportUpdates = reportUpdates;
        }

        public Func<NetworkShareInfo, bool> CheckForDuplicates => checkForDuplicates;

        public Action<string, NetworkShareInfo, NetworkShareStatus> ReportUpdates => reportUpdates;

        public IWizardStorageCameraViewModel WizardStorageCameraViewModel => wizardStorageCameraViewModel;
    }
}
