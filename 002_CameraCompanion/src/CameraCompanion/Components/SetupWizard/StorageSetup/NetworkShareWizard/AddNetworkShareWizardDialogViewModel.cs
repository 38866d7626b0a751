/*
 * Runs a seven-page wizard for adding a network share for a set of cameras. The pages sit in a
 * fixed order and share one configuration object: each page writes its result into it when left,
 * and the page being entered reloads from it. Back and Next move by index through the page list
 * and recurse past any page that reports itself skipped. Some pages receive a callback so they can
 * advance the wizard themselves. Finish checks for missing or duplicated users before closing, and
 * GetShareInformation and UpdateWizardCamera read each camera's share details back out of the
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Common.Help;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddManually;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.AddUsers;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Automatic;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Discovery;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Information;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.ShareCredentials;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.ShareSelection;
using CameraCompanion.Controls;
using CameraCompanion.Properties;
using Telvonex.UI.Mvvm;
using Services;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraServiceChanges;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard
{
    public class AddNetworkShareWizardDialogViewModel : HelpEnabledDialogViewModelBase, IAddNetworkShareWizardDialogViewModel
    {
        private readonly IHelpService helpService;
        private readonly IViewService viewService;
        private readonly ICommandManagerService commandManagerService;
        private readonly ICameraService cameraService;
        private readonly ICameraChanged cameraChangedService;
        /// <summary>
        /// Shared state passed between pages; it is built once per view model and never replaced,
        /// so values survive Back and Next.
        /// </summary>
        private readonly NetworkShareWizardConfiguration networkShareWizardConfiguration;
        /// <summary>
        /// Set when Finish executes OkCommand; it stops Cancel from also sending a false dialog
        /// result and stops the forward skip recursion.
        /// </summary>
        private bool isCloseCalled;
        /// <summary>
        /// True while NextCommand runs, so CanNavigateToNextPage returns false across the awaits
        /// and a second click cannot start a parallel navigation.
        /// </summary>
        private bool isNavigating;

        public AddNetworkShareWizardDialogViewModel(
            Func<Func<Task>, Action, INetworkShareDiscoveryControlViewModel> discoveryProvider,
            IShareCredentialsControlViewModel shareCredentialsControlViewModel,
            Func<Func<Task>, Action, IShareSelectionControlViewModel> shareSelectionProvider,
            INetworkShareControlViewModel networkShareControlViewModel,
            Func<Func<Task>, Action, INetworkShareAutoConfigControlViewModel> autoConfigProvider,
            INetworkShareInfoControlViewModel networkShareInfoControlViewModel,
            Func<Action, IAddStorageUserControlViewModel> userControlViewModelProvider,
            IHelpService helpService, 
            IViewService viewService,
            IEnumerable<IWizardStorageCameraViewModel> wizardCameras,
            ICommandManagerService commandManagerService,
            ICameraService cameraService,
            ICameraChanged cameraChangedService)
            : base(HelpId.CreateSitePage, helpService)
        {
            // Only wizardCameras is checked here because it is enumerated at once by the ToList
            // below; the snapshot taken there is what the pages see.
            Parameter.RequiresNotNull(wizardCameras);
            this.helpService = helpService;
            this.viewService = viewService;
            this.commandManagerService = commandManagerService;
            this.cameraService = cameraService;
            this.cameraChangedService = cameraChangedService;
            BackCommand = new RelayCommandAsync(NavigateToPreviousPageAsync, CanNavigateToPreviousPage);
            NextCommand = new RelayCommandAsync(NavigateToNextPageAsync, CanNavigateToNextPage);
            CancelCommand = new RelayCommand(Cancel);
            networkShareWizardConfiguration = new NetworkShareWizardConfiguration { WizardCameras = wizardCameras.ToList() };
            // The index arithmetic in both navigation methods depends on this order. The
            // discovery, share selection and auto-config pages get NavigateTriggeredAsync so they
            // can advance on their own, and the user page only gets the requery callback.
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


            CurrentShareWizardPage = WizardPages.First();
        }

        public ReadOnlyCollection<INetworkShareWizardPage> WizardPages
        {
            get;
            private set;
        }

        public RelayCommandAsync BackCommand
        {
            get;
            private set;
        }

        public RelayCommandAsync NextCommand
        {
            get;
            private set;
        }
        public ICommand CancelCommand
        {
            get;
            private set;
        }

        public INetworkShareWizardPage CurrentShareWizardPage
        {
            get { return Get<INetworkShareWizardPage>(); }
            private set { Set(value); }
        }

        public IEnumerable<IStorageCameraControlViewModel> NetworkShareCameras
        {
            get { return networkShareWizardConfiguration.StorageCameras; }
        }

        public bool IsShowingLastPage
        {
            // Compares references with the last page, so the Next button turns into Finish only on
            // the user page.
            get { return CurrentShareWizardPage == WizardPages.Last(); }
        }

        public bool IsShowingFirstPage
        {
            get { return CurrentShareWizardPage == WizardPages.First(); }
        }

        public string NextButtonText
        {
            get
            {
                return IsShowingLastPage ? Resources.WizardControlViewModel_NextButtonText_Finish : Resources.WizardControlViewModel_NextButtonText_Next;
            }
        }

        public bool CanNavigateToPreviousPage()
        {
            return CurrentShareWizardPage.CanNavigateToPrevious;
        }

        public bool CanNavigateToNextPage()
        {
            // All three must hold; for example, a page that validates and allows Next still
            // disables the button while a navigation is in progress.
            return CurrentShareWizardPage.Validate() && CurrentShareWizardPage.CanNavigateToNext && !isNavigating;
        }

        public override void OnLoaded()
        {
            // Resets to the first page on every load, so reopening the same view model starts the
            // wizard over.
            CurrentShareWizardPage = WizardPages.First();
            NotifyAllPropertiesChanged();
            base.OnLoaded();
        }

        public override void Close()
        {
            // Closing the window runs the same page cleanup as the Cancel button.
            Cancel(null);
        }

        public NetworkShareInfo GetShareInformation(string serialNumber)
        {
            // In automatic mode the share comes from the NAS result's per-camera user; otherwise
            // it comes from the manually configured storage camera entries.
            if (networkShareWizardConfiguration.IsAutomaticInstallation)
            {
                var cameraNasUser = networkShareWizardConfiguration.ConfigureNasResult.CameraNasUsers.FirstOrDefault(c => c.CameraSerialNumber == serialNumber);
                if (cameraNasUser != null)
                {
                    // As a side effect this reports every other camera that has a NAS user as
                    // changed. For example, with users for serials A, B and C and a request for A,
                    // the cameras with serials B and C are passed to Changed.
                    UpdateExistingNasCameras(new List<string> { cameraNasUser.CameraSerialNumber });
                    return new NetworkShareInfo(networkShareWizardConfiguration.CurrentNetworkShareInfo.NiceName,
                        networkShareWizardConfiguration.CurrentNetworkShareInfo.Address,
                        networkShareWizardConfiguration.CurrentNetworkShareInfo.ShareName,
                        cameraNasUser.UserName, cameraNasUser.Password);
                }

                // No NAS user for this serial gives null rather than a share without credentials.
                return null;
            }

            // Matches on serial number only, so for a camera with several video sources the first
            // entry wins, unlike the stricter match in UpdateWizardCamera.
            IStorageCameraControlViewModel storageCameraControlViewModel = NetworkShareCameras.FirstOrDefault(c =>  c.SerialNumber == serialNumber);
            if (storageCameraControlViewModel != null)
            {
                return storageCameraControlViewModel.ShareDeviceInfo;
            }

            return null;
        }

        public void UpdateExistingNasCameras(IEnumerable<string> addedSerials)
        {
            Parameter.RequiresNotNull(addedSerials);
            // Without a NAS configuration result there are no users to compare, so no change is
            // reported.
            if (networkShareWizardConfiguration.ConfigureNasResult == null)
            {
                return;
            }

            // Keeps the users whose serial is not among the added ones, then selects the known
            // cameras that have one of those users.
            var usersForExistingCameras = networkShareWizardConfiguration.ConfigureNasResult.CameraNasUsers.Where(user => !addedSerials.Contains(serial => serial == user.CameraSerialNumber)).ToList();
            IEnumerable<Camera> cameraToUpdate = cameraService.Cameras.Where(camera => usersForExistingCameras.Contains(user => user.CameraSerialNumber == camera.SerialNumber));

            // The query is materialized here, so Changed receives a fixed list taken at this
            // moment.
            cameraChangedService.Changed(cameraToUpdate.ToList());
        }

        public void UpdateWizardCamera(IWizardStorageCameraViewModel camera)
        {
            if (networkShareWizardConfiguration.IsAutomaticInstallation)
            {
                if (networkShareWizardConfiguration.ConfigureNasResult == null)
                {
                    return;
                }

                var cameraNasUser = networkShareWizardConfiguration.ConfigureNasResult.CameraNasUsers.FirstOrDefault(c => c.CameraSerialNumber == camera.Camera.SerialNumber);
                if (cameraNasUser != null)
                {
                    var networkShareInfo = new NetworkShareInfo(networkShareWizardConfiguration.CurrentNetworkShareInfo.NiceName,
                                                networkShareWizardConfiguration.CurrentNetworkShareInfo.Address,
                                                networkShareWizardConfiguration.CurrentNetworkShareInfo.ShareName,
                                                cameraNasUser.UserName, cameraNasUser.Password);
                    // When no NAS user matches, ShareToInstall is left as it was.
                    camera.Camera.ShareToInstall =  networkShareInfo;
                }

            }
            else
            {
                // Matches both serial and video source index, so each video source of a camera
                // gets its own entry.
                IStorageCameraControlViewModel storageCameraControlViewModel = NetworkShareCameras.FirstOrDefault(c => c.SerialNumber == camera.Camera.SerialNumber && c.VideoSourceIndex == camera.Camera.VideoSourceIndex);
                if (storageCameraControlViewModel != null)
                {
                    // Only a share whose test status is Ok is installed; any other status clears a
                    // previously assigned share.
                    camera.Camera.ShareToInstall = storageCameraControlViewModel.ShareTestStatus == NetworkShareStatus.Ok ? storageCameraControlViewModel.ShareDeviceInfo : null;
                }
            }
        }

        protected override void ShowHelp()
        {
            // The help topic follows the page currently shown rather than the dialog's fixed help
            // id.
            helpService.ShowHelp(this, CurrentShareWizardPage.HelpId);
        }

        private async Task NavigateToPreviousPageAsync()
        {
            Log.Info("ControlEvent - Share Wizard Navigate to previous page");
            if (CurrentShareWizardPage.CanNavigateToPrevious)
            {
                // On the first page, Back closes the whole wizard as a cancel.
                if (IsShowingFirstPage)
                {
                    Cancel(null);
                    return;
                }

                // Cancel the leaving page first, then store its state, so the earlier page can
                // reload it with the back flag set to true.
                CurrentShareWizardPage.Cancel();
                CurrentShareWizardPage.AppendConfigurationResult(networkShareWizardConfiguration);
                int shareWizardPageIndex = WizardPages.IndexOf(CurrentShareWizardPage);
                CurrentShareWizardPage = WizardPages[--shareWizardPageIndex];
                await CurrentShareWizardPage.ApplyConfigurationResultAsync(networkShareWizardConfiguration, true);
                if (CurrentShareWizardPage.IsSkipped)
                {
                    // Recursion keeps stepping back past skipped pages. If it reaches the first
                    // page, the nested call cancels the wizard, provided that page allows going
                    // back.
                    await NavigateToPreviousPageAsync();
                }

                NotifyAllPropertiesChanged();
                commandManagerService.InvalidateRequerySuggested();
            }
        }

        private async Task NavigateToNextPageAsync()
        {
            // Set before the first await so the Next button disables immediately.
            isNavigating = true;

            if(CurrentShareWizardPage.CanNavigateToNext)
            {
                // The page can veto leaving; then the wizard stays on it and only refreshes
                // bindings.
                if (await CurrentShareWizardPage.OnNavigatingToNextAsync())
                {
                    CurrentShareWizardPage.AppendConfigurationResult(networkShareWizardConfiguration);
                    int shareWizardPageIndex = WizardPages.IndexOf(CurrentShareWizardPage);
                    // The check uses the page just completed, so pressing Next on the last page
                    // finishes instead of moving the index past the end.
                    if (IsShowingLastPage)
                    {
                        FinishPressed();
                        isNavigating = false;
                        return;
                    }

                    Log.Info("ControlEvent - Share Wizard Navigate to next page");
                    CurrentShareWizardPage = WizardPages[++shareWizardPageIndex];
                    await CurrentShareWizardPage.ApplyConfigurationResultAsync(networkShareWizardConfiguration, false);
                    // Skipped pages are passed over forward. For example, a share selection page
                    // that reports itself skipped after applying the configuration leads straight
                    // to auto-config. The check on isCloseCalled stops further advancing once the
                    // dialog is closing.
                    if (CurrentShareWizardPage.IsSkipped && isCloseCalled == false)
                    {
                        // Cleared first because the nested call sets and clears it again. The
                        // return that follows leaves the notifications to the innermost call.
                        isNavigating = false;
                        await NavigateToNextPageAsync();
                        return;
                    }
                }

                NotifyAllPropertiesChanged();
                commandManagerService.InvalidateRequerySuggested();
            }

            // Also reached when CanNavigateToNext is false, so the flag never stays set.
            isNavigating = false;
        }

        private void FinishPressed()
        {
            // check automatic install
            if (networkShareWizardConfiguration.IsAutomaticInstallation)
            {
                // The automatic installation creates its own users, so the missing and duplicate
                // checks are skipped.
                isCloseCalled = true;
                OkCommand.Execute(true);
                return;
            }

            // The prompt appears only when a user is missing. Answering No returns and keeps the
            // wizard open on the last page.
            if (networkShareWizardConfiguration.IsAnyUserMissing() && !HandleSomeCamerasHaveNoUser())
            {
                return;
            }

            if (networkShareWizardConfiguration.IsAnyUserDuplicated() && !HandleSomeCamerasHaveDuplicateUser())
            {
                return;
            }

            isCloseCalled = true;
            // isCloseCalled is set before OkCommand so that a Cancel triggered while closing does
            // not report false.
            OkCommand.Execute(true);
        }

        private async Task NavigateTriggeredAsync()
        {
            // Requery runs before and after navigating so the buttons reflect isNavigating during
            // the await and the new page afterwards.
            commandManagerService.InvalidateRequerySuggested();
            await NavigateToNextPageAsync();
            commandManagerService.InvalidateRequerySuggested();
        }

        private void Cancel(object parameter)
        {
            Log.Info("ControlEvent - Share Wizard Cancel triggered.");
            foreach (INetworkShareWizardPage shareWizardPage in WizardPages)
            {
                shareWizardPage.Cancel();
            }
            
            // After Finish, Cancel still lets each page clean up but does not override the dialog
            // result.
            if (!isCloseCalled)
            {
                DialogResultCommand.Execute(false);
            }
        }

        private bool HandleSomeCamerasHaveDuplicateUser()
        {
            // Regex.Unescape turns escape sequences in the resource text, such as \n, into real
            // characters. A Yes answer lets Finish continue despite the duplicates.
            MessageBoxResult messageBoxResult = viewService.ShowMessageBox(this, Regex.Unescape(Resources.AddNetworkShare_SomeCamerasHaveDuplicateUser), Resources.NetworkShareDialogViewModel_Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            return messageBoxResult == MessageBoxResult.Yes;
        }

        private bool HandleSomeCamerasHaveNoUser()
        {
            // A Yes answer accepts that some cameras have no user and lets Finish go on to the
            // duplicate check.
            MessageBoxResult messageBoxResult = viewService.ShowMessageBox(this, Regex.Unescape(Resources.AddNetworkShare_SomeCamerasHaveNoUser), Resources.NetworkShareDialogViewModel_Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
            return messageBoxResult == MessageBoxResult.Yes;
        }
    }
}
