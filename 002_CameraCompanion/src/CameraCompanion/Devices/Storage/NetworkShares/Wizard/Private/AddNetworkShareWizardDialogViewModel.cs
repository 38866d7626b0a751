/*
 * Runs a multi-page dialog that adds network storage to cameras. Pages sit in a fixed list, and
 * Back and Next move through them by index; the navigation methods call themselves again to pass
 * over pages that report IsSkipped. One NetworkShareWizardConfiguration object holds the state the
 * pages share. The page being left writes its results into it with AppendConfigurationResult, and
 * the page being entered reads it with ApplyConfigurationResultAsync. Finish on the last page
 * closes with an OK result, after asking about failed or shared users unless installation is
 * automatic. GetShareInformation and UpdateWizardCamera turn the collected configuration into
 * per-camera share details.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.TypeMapping.Factories;
using Telvonex.UI.Mvvm;
using Common.Help;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraServiceChanges;
using CameraCompanion.Devices.Storage.NetworkAttachedStorage;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Automatic;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.AddManually;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.AddUsers;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.Discovery;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.Information;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.ShareCredentials;
using CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private.ShareSelection;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Storage.NetworkShares.Wizard.Private
{
    internal class AddNetworkShareWizardDialogViewModel : HelpEnabledDialogViewModelBase, IAddNetworkShareWizardDialogViewModel
    {
        private readonly IHelpService helpService;
        private readonly IViewService viewService;
        private readonly ICommandManagerService commandManagerService;
        private readonly ICameraService cameraService;
        private readonly ICameraChanged cameraChangedService;
        /// <summary>
        /// Single state object handed to every page on each move, so data entered on one page
        /// reaches the pages after it and survives going back.
        /// </summary>
        private readonly NetworkShareWizardConfiguration networkShareWizardConfiguration;

        /// <summary>
        /// Set just before the dialog is closed with OK. Cancel checks it so a later close does not
        /// also send a false result, and it stops the skip recursion in NavigateToNextPageAsync.
        /// </summary>
        private bool isCloseCalled;
        /// <summary>
        /// True while NavigateToNextPageAsync runs, which turns off the Next command so a second
        /// click cannot start an overlapping navigation.
        /// </summary>
        private bool isNavigating;

        /// <summary>Initializes a new instance of the <see cref="AddNetworkShareWizardDialogViewModel" /> class.</summary>
        /// <param name="discoveryProvider">The discovery control provider.</param>
        /// <param name="shareCredentialsControlViewModel">The share credentials control view model.</param>
        /// <param name="shareSelectionProvider">The share selection control provider.</param>
        /// <param name="networkShareControlViewModel">The add manually control view model.</param>
        /// <param name="autoConfigProvider">The automatic configuration control provider.</param>
        /// <param name="networkShareInfoControlViewModel">The network share information control view model.</param>
        /// <param name="userControlViewModelProvider">The add users control provider</param>
        /// <param name="helpService">The help service.</param>
        /// <param name="viewService">The view service.</param>
        /// <param name="wizardCameras">The wizard cameras.</param>
        /// <param name="commandManagerService">The command manager service.</param>
        /// <param name="cameraService">The camera service.</param>
        /// <param name="cameraChangedService">The camera modified service.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more arguments are null.</exception>
        public AddNetworkShareWizardDialogViewModel(
            [FactoryArg("onNavigateTriggered")] Func<Func<Task>, Action, INetworkShareDiscoveryControlViewModel> discoveryProvider,
            IShareCredentialsControlViewModel shareCredentialsControlViewModel,
            [FactoryArg("onNavigateTriggered")] Func<Func<Task>, Action, IShareSelectionControlViewModel> shareSelectionProvider,
            INetworkShareControlViewModel networkShareControlViewModel,
            [FactoryArg("onNavigateTriggered")] Func<Func<Task>, Action, INetworkShareAutoConfigControlViewModel> autoConfigProvider,
            INetworkShareInfoControlViewModel networkShareInfoControlViewModel,
            [FactoryArg("onCommandManagerInvalidated")] Func<Action, IAddStorageUserControlViewModel> userControlViewModelProvider,
            IHelpService helpService,
            IViewService viewService,
            IEnumerable<IWizardStorageCameraViewModel> wizardCameras,
            ICommandManagerService commandManagerService,
            ICameraService cameraService,
            ICameraChanged cameraChangedService)
            : base(HelpId.ChangingNetworkAttachedStorageHelpUri, helpService)
        {
            // Only wizardCameras is checked here, because it is enumerated in this constructor;
            // the other arguments are stored or called without a check.
            Parameter.RequiresNotNull(wizardCameras);

            this.helpService = helpService;
            this.viewService = viewService;
            this.commandManagerService = commandManagerService;
            this.cameraService = cameraService;
            this.cameraChangedService = cameraChangedService;

            // Back and Next are async commands whose enabled state comes from the current page.
            // InvalidateRequerySuggested is called after each move so the buttons re-evaluate.
            BackCommand = new RelayCommandAsync(NavigateToPreviousPageAsync, CanNavigateToPreviousPage);
            NextCommand = new RelayCommandAsync(NavigateToNextPageAsync, CanNavigateToNextPage);

            CancelCommand = new RelayCommand(Cancel);

            // ToList copies the incoming cameras into a list once, so pages reading WizardCameras
            // do not re-run the caller's sequence.
            networkShareWizardConfiguration = new NetworkShareWizardConfiguration()
            {
                WizardCameras = wizardCameras.ToList()
            };

            // List order is the navigation order: discovery, manual entry, credentials, share
            // selection, automatic configuration, information, users. Provider-built pages get
            // NavigateTriggeredAsync so they can move the wizard forward themselves. All
            // provider-built pages get InvalidateRequerySuggested to refresh command states.
            WizardPages = new ReadOnlyCollection<INetworkShareWizardPage>(new List<INetworkShareWizardPage>
            {
                discoveryProvider(NavigateTriggeredAsync, commandManagerService.InvalidateRequerySuggested),
                networkShareControlViewModel,
                shareCredentialsControlViewModel,
                shareSelectionProvider(NavigateTriggeredAsync, commandManagerService.InvalidateRequerySuggested),
                autoConfigProvider(NavigateTriggeredAsync, commandManagerService.InvalidateRequerySuggested),
                networkShareInfoControlViewModel,
                userControlViewModelProvider(commandManagerService.InvalidateRequerySuggested)
            });

            // Start on the first page; OnLoaded resets to it again when the view loads.
            CurrentShareWizardPage = WizardPages.First();
        }

        /// <summary>Gets the wizard pages.</summary>
        public ReadOnlyCollection<INetworkShareWizardPage> WizardPages { get; private set; }
        
        /// <summary>Gets the back command.</summary>
        public RelayCommandAsync BackCommand { get; private set; }

        /// <summary>Gets the next command.</summary>
        public RelayCommandAsync NextCommand { get; private set; }

        /// <summary>Gets the cancel command.</summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>Gets the current share wizard page.</summary>
        public INetworkShareWizardPage CurrentShareWizardPage { get { return Get<INetworkShareWizardPage>(); } private set { Set(value); } }

        /// <summary>Gets the network share cameras.</summary>
        public IEnumerable<IStorageCameraControlViewModel> NetworkShareCameras { get { return networkShareWizardConfiguration.StorageCameras; } }
        
        /// <summary>Gets a value indicating whether this instance is showing last page.</summary>
        public bool IsShowingLastPage
        {
            // Compares against the last page object itself. This drives the Finish label and the
            // finish branch in NavigateToNextPageAsync.
            get { return CurrentShareWizardPage == WizardPages.Last(); }
        }

        /// <summary>Gets a value indicating whether this instance is showing first page.</summary>
        public bool IsShowingFirstPage
        {
            get { return CurrentShareWizardPage == WizardPages.First(); }
        }

        /// <summary>Gets the next button text.</summary>
        public string NextButtonText
        {
            get { return IsShowingLastPage ? Resources.WizardControlViewModel_NextButtonText_Finish : Resources.WizardControlViewModel_NextButtonText_Next; }
        }

        /// <summary>Verifies if the share wizard can navigate to previous page.</summary>
        /// <returns>TRUE if the wizard can navigate to the previous page; otherwise FALSE.</returns>
        public bool CanNavigateToPreviousPage()
        {
            // Back depends only on the page's flag, not on isNavigating, so it stays enabled
            // during an async Next.
            return CurrentShareWizardPage.CanNavigateToPrevious;
        }

        /// <summary>Verifies if the share wizard can navigate to next page.</summary>
        /// <returns>TRUE if the wizard can navigate to the next page; otherwise FALSE.</returns>
        public bool CanNavigateToNextPage()
        {
            // Next needs the page's own validation, its permission flag and no navigation already
            // running; all three must hold.
            return CurrentShareWizardPage.Validate() && CurrentShareWizardPage.CanNavigateToNext && !isNavigating;
        }
        
        /// <summary>Called when [loaded].</summary>
        public override void OnLoaded()
        {
            CurrentShareWizardPage = WizardPages.First();
            // Derived properties such as IsShowingFirstPage and NextButtonText have no change
            // notification of their own, so every property is re-announced after the page changes.
            NotifyAllPropertiesChanged();
            base.OnLoaded();
        }

        /// <summary>Closes this dialog modelview.</summary>
        public override void Close()
        {
            // Closing the window goes through the same path as Cancel, so every page gets its
            // Cancel call. The dialog result is only set to false when the wizard has not already
            // finished.
            Cancel(null);
        }

        /// <summary>Gets the share information for the given camera.</summary>
        /// <param name="serialNumber">The camera serial number.</param>
        /// <returns>NetworkShareInfo or null if the share is not available.</returns>
        public NetworkShareInfo GetShareInformation(string serialNumber)
        {
            // In automatic installation, credentials come from the NAS configuration result per
            // camera serial; otherwise they come from the storage cameras entered in the wizard.
            if (networkShareWizardConfiguration.IsAutomaticInstallation)
            {
                var cameraNasUser = networkShareWizardConfiguration.ConfigureNasResult
                    .CameraNasUsers.FirstOrDefault(c => c.CameraSerialNumber == serialNumber);

                if (cameraNasUser != null)
                {
                    // Passing the found serial excludes it, so every other camera that has a NAS
                    // user is reported as changed. For example, with users for A, B and C, asking
                    // for A reports B and C.
                    UpdateExistingNasCameras(new List<string> { cameraNasUser.CameraSerialNumber });

                    return new NetworkShareInfo(
                        networkShareWizardConfiguration.CurrentNetworkShareInfo.NiceName,
                        networkShareWizardConfiguration.CurrentNetworkShareInfo.Address,
                        networkShareWizardConfiguration.CurrentNetworkShareInfo.ShareName,
                        cameraNasUser.UserName,
                        cameraNasUser.Password);
                }

                return null;
            }

            // Manual mode matches on serial number only and returns the share details whatever the
            // camera's share test status.
            var networkShareCamera = NetworkShareCameras.FirstOrDefault(c => c.SerialNumber == serialNumber);
            if (networkShareCamera != null)
            {
                return networkShareCamera.ShareDeviceInfo;
            }

            return null;
        }

        /// <summary>Updates existing NAS cameras.</summary>
        /// <param name="addedSerials">The added serial numbers.</param>
        public void UpdateExistingNasCameras(IEnumerable<string> addedSerials)
        {
            Parameter.RequiresNotNull(addedSerials);

            // Before the NAS has been configured there is no user list, so nothing is reported.
            if (networkShareWizardConfiguration.ConfigureNasResult == null)
            {
                return;
            }

            var usersForExistingCameras = networkShareWizardConfiguration.ConfigureNasResult.CameraNasUsers
                .Where(user => !addedSerials.Contains(serial => serial == user.CameraSerialNumber))
                .ToList();

            // Cameras known to the camera service whose serial belongs to one of the remaining NAS
            // users; ToList on the next line runs the query once before handing it on.
            var cameras = cameraService.Cameras.Where(camera => usersForExistingCameras.Contains(user => user.CameraSerialNumber == camera.SerialNumber));

            cameraChangedService.Changed(cameras.ToList());
        }

        /// <summary>Updates the wizard camera.</summary>
        /// <param name="camera">The camera.</param>
        public void UpdateWizardCamera(IWizardStorageCameraViewModel camera)
        {
            if (networkShareWizardConfiguration.IsAutomaticInstallation)
            {
                // Leaves ShareToInstall untouched when no NAS configuration exists yet, or when
                // the camera has no NAS user.
                if (networkShareWizardConfiguration.ConfigureNasResult == null)
                {
                    return;
                }

                var cameraNasUser = networkShareWizardConfiguration.ConfigureNasResult
                    .CameraNasUsers.FirstOrDefault(c => c.CameraSerialNumber == camera.Camera.SerialNumber);

                if (cameraNasUser != null)
                {
                    // Combines the current share's name, address and share name with this camera's
                    // own NAS user name and password.
                    var newShareDeviceInfo = new NetworkShareInfo(
                        networkShareWizardConfiguration.CurrentNetworkShareInfo.NiceName,
                        networkShareWizardConfiguration.CurrentNetworkShareInfo.Address,
                        networkShareWizardConfiguration.CurrentNetworkShareInfo.ShareName,
                        cameraNasUser.UserName,
                        cameraNasUser.Password);

                    camera.Camera.ShareToInstall = newShareDeviceInfo;
                }
            }
            else
            {
                // Matching also on VideoSourceIndex means each video source of a camera is paired
                // with its own storage entry.
                var networkShareCamera = NetworkShareCameras.FirstOrDefault(c => c.SerialNumber == camera.Camera.SerialNumber && c.VideoSourceIndex == camera.Camera.VideoSourceIndex);
                if (networkShareCamera != null)
                {
                    // Only a share whose test succeeded is installed. Any other status sets
                    // ShareToInstall to null, which clears a share assigned earlier.
                    camera.Camera.ShareToInstall = networkShareCamera.ShareTestStatus == NetworkShareStatus.Ok
                        ? networkShareCamera.ShareDeviceInfo
                        : null;
                }
            }
        }

        /// <summary>Shows the help.</summary>
        protected override void ShowHelp()
        {
            // Help opens the topic of the page currently shown, not the dialog's general help id.
            helpService.ShowHelp(this, CurrentShareWizardPage.HelpId);
        }

        /// <summary>Navigates to previous page asynchronous.</summary>
        private async Task NavigateToPreviousPageAsync()
        {
            Log.Info("ControlEvent - Share Wizard Navigate to previous page");
            if (CurrentShareWizardPage.CanNavigateToPrevious)
            {
                // Back on the first page ends the wizard instead of moving.
                if (IsShowingFirstPage)
                {
                    Cancel(null);
                    return;
                }

                // The page being left is cancelled and still writes its current values, so they
                // are kept if the user comes forward again.
                CurrentShareWizardPage.Cancel();
                CurrentShareWizardPage.AppendConfigurationResult(networkShareWizardConfiguration);
                // The first page was handled above, so the index is at least 1 and the decrement
                // stays in range.
                var currentStepIndex = WizardPages.IndexOf(CurrentShareWizardPage);
                CurrentShareWizardPage = WizardPages[--currentStepIndex];

                // navigatesToPrevious lets the page being entered tell a backward move from a
                // forward one.
                await CurrentShareWizardPage.ApplyConfigurationResultAsync(networkShareWizardConfiguration, navigatesToPrevious: true);

                // Skipped pages are passed over by calling this method again. If that reaches the
                // first page, the call cancels the wizard; if the skipped page forbids going back,
                // the wizard stays on it.
                if (CurrentShareWizardPage.IsSkipped)
                {
                    await NavigateToPreviousPageAsync();
                }

                NotifyAllPropertiesChanged();
                commandManagerService.InvalidateRequerySuggested();
            }
        }

        /// <summary>Navigates to the next page asynchronous.</summary>
        private async Task NavigateToNextPageAsync()
        {
            isNavigating = true;
            // The page's flag is checked first; the async hook runs only when that flag allows a
            // move, and it can still refuse.
            var canNavigateToNext = CurrentShareWizardPage.CanNavigateToNext;
            if (canNavigateToNext)
            {
                canNavigateToNext = await CurrentShareWizardPage.OnNavigatingToNextAsync();
            }

            if (canNavigateToNext)
            {
                // Results are written before the last-page check, so FinishPressed sees what the
                // final page collected.
                CurrentShareWizardPage.AppendConfigurationResult(networkShareWizardConfiguration);
                var currentStepIndex = WizardPages.IndexOf(CurrentShareWizardPage);
                if (IsShowingLastPage)
                {
                    // FinishPressed may keep the dialog open when the user declines a warning.
                    // This return then leaves the wizard on the last page and skips the refresh
                    // calls at the end.
                    FinishPressed();
                    isNavigating = false;
                    return;
                }

                Log.Info("ControlEvent - Share Wizard Navigate to next page");
                CurrentShareWizardPage = WizardPages[++currentStepIndex];

                await CurrentShareWizardPage.ApplyConfigurationResultAsync(networkShareWizardConfiguration);

                // A skipped page is passed over by moving forward again. isNavigating is cleared
                // first; the recursive call sets it again on entry.
                if (CurrentShareWizardPage.IsSkipped && !isCloseCalled)
                {
                    isNavigating = false;
                    await NavigateToNextPageAsync();
                    return;
                }
            }
            
            // Reached both when the page refused to move and after landing on a page that is
            // shown, so command states refresh in either case.
            NotifyAllPropertiesChanged();
            commandManagerService.InvalidateRequerySuggested();
            isNavigating = false;
        }

        /// <summary>Finish pressed.</summary>
        private void FinishPressed()
        {
            // Automatic installation closes straight away, without the missing-user and
            // duplicate-user questions.
            if (networkShareWizardConfiguration.IsAutomaticInstallation)
            {
                isCloseCalled = true;
                OkCommand.Execute(true);
                return;
            }

            // Short-circuit order: a missing user is asked about first, and duplicates only if
            // that answer was Yes. For example, missing and Yes, then duplicated and No, returns
            // without closing.
            if (
                (networkShareWizardConfiguration.IsAnyUserMissing() && !HandleSomeCamerasHaveNoUser()) ||
                (networkShareWizardConfiguration.IsAnyUserDuplicated() && !HandleSomeCamerasHaveDuplicateUser()))
            {
                return;
            }

            isCloseCalled = true;
            OkCommand.Execute(true);
        }

        /// <summary>Handles the triggered event for sibling view models.</summary>
        private async Task NavigateTriggeredAsync()
        {
            // Command states are re-queried before and after the move, so bound buttons reflect
            // the state on both sides of a page-triggered navigation.
            commandManagerService.InvalidateRequerySuggested();
            await NavigateToNextPageAsync();
            commandManagerService.InvalidateRequerySuggested();
        }

        /// <summary>Cancels this instance.</summary>
        /// <param name="parameter">Not used.</param>
        private void Cancel(object parameter)
        {
            Log.Info("ControlEvent - Share Wizard Cancel triggered.");

            // Every page is cancelled, not just the current one, since earlier pages may still
            // have work running.
            foreach (var page in WizardPages)
            {
                page.Cancel();
            }

            // After Finish has closed the dialog with OK, a later Close must not overwrite that
            // result with false.
            if (!isCloseCalled)
            {
                DialogResultCommand.Execute(false);
            }
        }

        /// <summary>Handles when some cameras have a duplicate user.</summary>
        /// <returns>TRUE if the user want to proceed; otherwise FALSE.</returns>
        private bool HandleSomeCamerasHaveDuplicateUser()
        {
            // Regex.Unescape turns escape sequences stored in the resource text into real
            // characters before display. Answering Yes means continue to finish despite the
            // duplicates.
            var messageBoxResult = viewService.ShowMessageBox(
                this,
                 Regex.Unescape(Resources.AddNetworkShare_SomeCamerasHaveDuplicateUser),
                Resources.NetworkShareDialogViewModel_Title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            return messageBoxResult == MessageBoxResult.Yes;
        }

        /// <summary>Handles when some cameras have no user.</summary>
        /// <returns>TRUE if the user want to proceed; otherwise FALSE.</returns>
        private bool HandleSomeCamerasHaveNoUser()
        {
            // Same pattern as the duplicate check, shown with a question icon. Yes means finish
            // even though some cameras' share tests did not succeed.
            var messageBoxResult = viewService.ShowMessageBox(
                this,
                 Regex.Unescape(Resources.AddNetworkShare_SomeCamerasHaveNoUser),
                Resources.NetworkShareDialogViewModel_Title,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            return messageBoxResult == MessageBoxResult.Yes;
        }
    }
}
