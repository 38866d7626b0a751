/*
 * Drives the share-choice page of the network share wizard. ApplyConfigurationResultAsync loads
 * the device, the discovery credentials, the cameras and the share names from the wizard
 * configuration. The refresh command lists the shares again from the device, and moving on tests
 * the chosen share through each camera until one succeeds. Two statuses, ListShareStatus and
 * ShareTestStatus, drive every visibility, text and navigation property; each of their setters
 * re-announces all properties and calls requeryAction. AppendConfigurationResult writes the list
 * and the chosen share back for later pages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Discovery;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.ShareCredentials;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private;
using CameraCompanion.Properties;
using Common.Help;
using Common.OS;
using Core.Components.Shares;
using Services.Components.NetworkShares;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.ShareSelection
{
    /// <summary>
    /// The page where one of the shares the storage device listed is chosen; the share is tested by the cameras before the
    /// wizard goes on. Skipped when the share is entered manually.
    /// </summary>
    public class ShareSelectionControlViewModel : NetworkShareWizardPage, IShareSelectionControlViewModel
    {
        private readonly INetworkShareDiscoveryService networkShareDiscoveryService;
        private readonly INetworkShareTester networkShareTester;
        private readonly INetworkShareNameSetting shareNameSetting;
        private readonly IShell shell;
        /// <summary>
        /// Invoked by a double-click on a share, but only once CanNavigateToNext holds.
        /// </summary>
        private readonly Func<Task> navigateTriggeredAction;
        private readonly Action requeryAction;
        private INetworkStorageDeviceViewModel storageDevice;
        private IEnumerable<IWizardStorageCameraViewModel> camerasToTest;
        private string userName;
        private string password;
        private string adminPageAddress;

        public ShareSelectionControlViewModel(
            INetworkShareDiscoveryService networkShareDiscoveryService,
            INetworkShareTester networkShareTester,
            INetworkShareNameSetting shareNameSetting,
            IShell shell,
            Func<Task> navigateTriggeredAction,
            Action requeryAction)
        {
            // Both callbacks are required, because SelectAsync and the status setters call them
            // without checking.
            Parameter.RequiresNotNull(navigateTriggeredAction, "navigateTriggeredAction");
            Parameter.RequiresNotNull(requeryAction, "requeryAction");
            this.networkShareDiscoveryService = networkShareDiscoveryService;
            this.networkShareTester = networkShareTester;
            this.shareNameSetting = shareNameSetting;
            this.shell = shell;
            this.navigateTriggeredAction = navigateTriggeredAction;
            this.requeryAction = requeryAction;
            // Starts empty rather than null, so NoSharesVisibility and the Contains and
            // FirstOrDefault calls work before the first load.
            NetworkShareNames = Enumerable.Empty<string>();
            ListNetworkSharesCommand = new RelayCommandAsync(ListNetworkSharesAsync);
            DoubleClickNetworkShareCommand = new RelayCommandAsync(SelectAsync);
            OpenNetworkStoragePageCommand = new RelayCommandAsync(OpenNetworkStoragePageAsync);
        }

        public RelayCommandAsync ListNetworkSharesCommand { get; private set; }

        public RelayCommandAsync DoubleClickNetworkShareCommand { get; private set; }

        public RelayCommandAsync OpenNetworkStoragePageCommand { get; private set; }

        public string NetworkShareName
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
                // Choosing another share clears any earlier test result, so an error shown for one
                // share does not stick to the next.
                ShareTestStatus = NetworkShareStatus.Default;
            }
        }

        public IEnumerable<string> NetworkShareNames
        {
            get { return Get<IEnumerable<string>>(); }
            private set { Set(value); }
        }

        public ListSharesStatus ListShareStatus
        {
            get { return Get<ListSharesStatus>(); }
            set
            {
                Set(value);
                // Every derived visibility, text and navigation property depends on the two
                // statuses, so all of them are re-announced at once.
                NotifyAllPropertiesChanged();
                requeryAction();
            }
        }

        public NetworkShareStatus ShareTestStatus
        {
            get { return Get<NetworkShareStatus>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
                requeryAction();
            }
        }

        public Visibility NoSharesVisibility
        {
            // Shows the empty notice only after a listing succeeded with no shares; while a
            // listing runs or after an error, the list may be stale.
            get { return ListShareStatus == ListSharesStatus.Successful && !NetworkShareNames.Any() ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility RefreshVisibility
        {
            get { return ListShareStatus == ListSharesStatus.Working ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility TestProgressVisibility
        {
            get { return ShareTestStatus == NetworkShareStatus.Working || ListShareStatus == ListSharesStatus.Working ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility ValidationTextVisibility
        {
            get { return string.IsNullOrEmpty(ShareTestStatusText) ? Visibility.Collapsed : Visibility.Visible; }
        }

        public string ShareTestStatusText
        {
            get
            {
                // Listing states take precedence over test states. For example, a NoContact
                // listing shows its message even when ShareTestStatus is MountError. Successful
                // and any other listing state fall through to the test text.
                switch (ListShareStatus)
                {
                    case ListSharesStatus.Working:
                        return Resources.ShareSelection_Refreshing;
                    case ListSharesStatus.NoContact:
                        return Resources.ListShares_NoContact;
                    case ListSharesStatus.WrongUserNamePassword:
                        return Resources.ListShares_WrongUserNamePassword;
                    case ListSharesStatus.GeneralError:
                        return Resources.ListShares_GeneralError;
                }

                switch (ShareTestStatus)
                {
                    case NetworkShareStatus.Working:
                        return Resources.ShareSelection_Testing;
                    case NetworkShareStatus.ContactError:
                        return Resources.ShareTestStatus_ContactError;
                    case NetworkShareStatus.MountError:
                        return Resources.ShareTestStatus_MountError;
                    case NetworkShareStatus.WriteError:
                        return Resources.ShareTestStatus_WriteError;
                    case NetworkShareStatus.ReadError:
                        return Resources.ShareTestStatus_ReadError;
                    case NetworkShareStatus.GeneralError:
                        return Resources.ShareTestStatus_GeneralError;
                    default:
                        return string.Empty;
                }
            }
        }

        public bool CanSelect
        {
            // Blocks selecting and going back while either a listing or a test is running.
            get { return ListShareStatus != ListSharesStatus.Working && ShareTestStatus != NetworkShareStatus.Working; }
        }

        public override HelpId HelpId
        {
            get { return HelpId.NetworkShareSelectionControl; }
        }

        public override bool CanNavigateToNext
        {
            // A skipped page never blocks Next; otherwise a share must be chosen and nothing may
            // be running.
            get { return IsSkipped || (CanSelect && !string.IsNullOrEmpty(NetworkShareName)); }
        }

        public override bool CanNavigateToPrevious
        {
            get { return CanSelect; }
        }

        public override async Task<bool> OnNavigatingToNextAsync()
        {
            if (IsSkipped)
            {
                return true;
            }

            // Setting Working makes CanSelect false, which disables navigation while the tests
            // run.
            ShareTestStatus = NetworkShareStatus.Working;
            var statuses = new List<NetworkShareStatus>();
            // Cameras are tested one after another, and the first Ok ends the loop, so later
            // cameras are not tested. With no cameras, no test runs and the status ends as
            // GeneralError.
            foreach (IWizardStorageCameraViewModel camera in camerasToTest)
            {
                NetworkShareStatus status = await networkShareTester.TestShareAsync(SelectedShareInfo(), camera.Camera);
                if (status == NetworkShareStatus.Ok)
                {
                    ShareTestStatus = NetworkShareStatus.Ok;
                    return true;
                }

                statuses.Add(status);
            }

            // Picks the failure shown by a fixed priority, not by camera order. For example, the
            // statuses {WriteError, MountError} give MountError. If none of these four occurs, the
            // status falls back to GeneralError.
            NetworkShareStatus[] order = { NetworkShareStatus.MountError, NetworkShareStatus.ContactError, NetworkShareStatus.WriteError, NetworkShareStatus.ReadError };
            ShareTestStatus = order.Where(statuses.Contains).DefaultIfEmpty(NetworkShareStatus.GeneralError).First();
            Log.Info("No camera could use the share {0}: {1}", NetworkShareName, ShareTestStatus);
            return false;
        }

        public override Task ApplyConfigurationResultAsync(NetworkShareWizardConfiguration configuration, bool navigatesToPrevious = false)
        {
            // Entering a share by hand skips this page, and the stored fields are then left as
            // they were.
            IsSkipped = configuration.IsEnteringManually;
            if (IsSkipped)
            {
                return TaskBuilder.FromIsCompleted();
            }

            camerasToTest = configuration.WizardCameras;
            storageDevice = configuration.Device;
            userName = configuration.DiscoveryUserName;
            password = configuration.DiscoveryPassword;
            adminPageAddress = configuration.CurrentNetworkShareAdminPageAddress;
            // Coming back from a later page keeps the names and the user's choice. Only a forward
            // arrival reloads them from the configuration, choosing the first name, or null when
            // there are none.
            if (!navigatesToPrevious)
            {
                NetworkShareNames = (configuration.ShareNames ?? Enumerable.Empty<string>()).ToList();
                NetworkShareName = NetworkShareNames.FirstOrDefault();
            }

            // Resets both statuses on every arrival, so messages from an earlier visit disappear.
            ListShareStatus = ListSharesStatus.Successful;
            ShareTestStatus = NetworkShareStatus.Default;
            return TaskBuilder.FromIsCompleted();
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            // With no share chosen, the configuration's share data are left untouched.
            if (IsSkipped || string.IsNullOrEmpty(NetworkShareName))
            {
                return;
            }

            configuration.ShareNames = NetworkShareNames;
            configuration.CurrentNetworkShareInfo = SelectedShareInfo();
        }

        private NetworkShareInfo SelectedShareInfo()
        {
            // Built fresh from the current choice and the discovery credentials. storageDevice is
            // set only by a non-skipped ApplyConfigurationResultAsync, which must therefore have
            // run first.
            return new NetworkShareInfo(shareNameSetting.Value, storageDevice.HostAddress, NetworkShareName, userName, password);
        }

        private async Task ListNetworkSharesAsync()
        {
            ListShareStatus = ListSharesStatus.Working;
            try
            {
                // Keeps the user's choice across a refresh when the new list still holds it;
                // otherwise the first listed share is chosen, or null for an empty list.
                string selected = NetworkShareName;
                NetworkShareNames = (await networkShareDiscoveryService.ListSharesAsync(storageDevice.HostAddress, userName, password)).ToList();
                NetworkShareName = NetworkShareNames.Contains(selected) ? selected : NetworkShareNames.FirstOrDefault();
                ListShareStatus = ListSharesStatus.Successful;
            }
            catch (NoContactException)
            {
                ListShareStatus = ListSharesStatus.NoContact;
            }
            catch (CredentialsException)
            {
                ListShareStatus = ListSharesStatus.WrongUserNamePassword;
            }
            catch (ListSharesException)
            {
                ListShareStatus = ListSharesStatus.GeneralError;
            }
        }

        private async Task SelectAsync()
        {
            // Checks CanNavigateToNext again, so a double-click while a test runs, or with nothing
            // chosen, does nothing.
            if (CanNavigateToNext)
            {
                await navigateTriggeredAction();
            }
        }

        private Task OpenNetworkStoragePageAsync()
        {
            // Opens the admin address stored by the last non-skipped
            // ApplyConfigurationResultAsync.
            return shell.StartAsync(adminPageAddress, string.Empty, ProcessWindowStyle.Normal);
        }
    }
}
