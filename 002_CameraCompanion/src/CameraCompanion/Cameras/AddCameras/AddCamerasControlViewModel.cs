/*
 * Builds the wizard page where users gather cameras for a site, merging cameras found by timed
 * local discovery with cameras downloaded from the internet service and cameras added by hand.
 * Every source ends in one of the Append callbacks, which drop duplicates and move an entry
 * through discovered, password-protected, invalid or ready camera states by replacing it in place
 * in the shared Cameras collection. Selection is auto-applied to new ready cameras and capped by
 * the per-site camera limit: when the limit is hit, unselected entries become read-only.
 * OnLoadedAsync subscribes to collection events before starting discovery, and OnUnloaded undoes
 * that subscription.
 */
using Autofac;
using Telvonex.UI.Mvvm;
using Telvonex.Web;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Common.Settings;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.Help;
using CameraCompanion.SetupWizard;
using Telvonex.Core.Logging;
using CameraCompanion.Properties;
using CameraCompanion.RemoteAccess.Certificates;
using Telvonex.Core;
using Common.KeyboardManagement;
using System.Threading;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    ///     Wizard page for adding cameras to the site. 
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Old code. Fix when possible.")]
    internal class AddCamerasControlViewModel : WizardPageViewModelBase, IAddCamerasControlViewModel
    {
        /// <summary>
        /// Threshold for the multi-source flag in AppendConfigurationResult: a camera counts as
        /// multi-source only when it reports more than this many video sources.
        /// </summary>
        private const int OneVideoSourceCount = 1;
        /// <summary>
        /// Element name passed to the view service when Ctrl+F moves focus to the filter box; it
        /// must match the name used in the view.
        /// </summary>
        private const string FilterBoxElementName = "FilterTextBox";
        /// <summary>
        /// A discovery run is cancelled after this time, which ends StartDiscoveryAsync through its
        /// OperationCanceledException handler.
        /// </summary>
        private static readonly TimeSpan DiscoveryDuration = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Permanent first entry of Cameras, created in the constructor and never removed, which is
        /// why several counts below subtract one or compare with one.
        /// </summary>
        private readonly IAddCameraItemViewModel addCameraItem;
        private readonly Func<CameraItemViewModelParameters, ICameraItemViewModel> cameraItemProvider;
        private readonly Func<PasswordItemViewModelParameters, IPasswordItemViewModel> passwordItemProvider;
        private readonly Func<InvalidItemViewModelParameters, IInvalidItemViewModel> invalidItemProvider;
        private readonly Func<DiscoveredItemViewModelParameters, IDiscoveredItemViewModel> discoveryItemProvider;
        private readonly ICameraService cameraService;
        private readonly IViewService viewService;
        private readonly IHelpService helpService;
        private readonly IDeviceDiscoveryService deviceDiscoveryService;
        private readonly IInternetCameraDownloadService internetCameraDownloadService;
        private readonly ICamerasPerSiteLimitService camerasPerSiteLimitService;
        private readonly IGlobalKeyboardService globalKeyboardService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly ICertificateDataService certificateDataService;

        /// <summary>
        /// Credentials handed to every newly discovered item; set by ApplyConfigurationResult and
        /// holding its default null until that runs.
        /// </summary>
        private string password;
        /// <summary>
        /// False only while StartDiscoveryAsync is running; it guards against overlapping searches
        /// and drives ProgressVisibility.
        /// </summary>
        private bool notSearching = true;
        /// <summary>
        /// Decides whether newly connected cameras are auto-selected: DeselectAllCameraItems clears
        /// it while discovered items are still pending, and it is set again by SelectAllCameraItems
        /// or once no discovered items remain.
        /// </summary>
        private bool isSelectingDiscoveredCameras = true;

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Existing code when enabling rule, fix when appropriate.")]
        public AddCamerasControlViewModel(Func<AddCameraItemViewModelParameters, IAddCameraItemViewModel> addCameraItemProvider,
                                          Func<CameraItemViewModelParameters, ICameraItemViewModel> cameraItemProvider,
                                          Func<PasswordItemViewModelParameters, IPasswordItemViewModel> passwordItemProvider,
                                          Func<InvalidItemViewModelParameters, IInvalidItemViewModel> invalidItemProvider,
                                          Func<DiscoveredItemViewModelParameters, IDiscoveredItemViewModel> discoveryItemProvider,
                                          IDeviceDiscoveryService deviceDiscoveryService,
                                          ICameraService cameraService,
                                          IViewService viewService,
                                          IHelpService helpService,
                                          IInternetCameraDownloadService internetCameraDownloadService,
                                          ICamerasPerSiteLimitService camerasPerSiteLimitService,
                                          IGlobalKeyboardService globalKeyboardService,
                                          IInternetSiteSyncService internetSiteSyncService,
                                          ICertificateDataService certificateDataService)
        {
            this.cameraItemProvider = cameraItemProvider;
            this.passwordItemProvider = passwordItemProvider;
            this.invalidItemProvider = invalidItemProvider;
            this.discoveryItemProvider = discoveryItemProvider;
            this.deviceDiscoveryService = deviceDiscoveryService;
            this.cameraService = cameraService;
            this.helpService = helpService;
            this.viewService = viewService;
            this.internetCameraDownloadService = internetCameraDownloadService;
            this.camerasPerSiteLimitService = camerasPerSiteLimitService;
            this.globalKeyboardService = globalKeyboardService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.certificateDataService = certificateDataService;

            // The collection is created before the add item so that the add item can be inserted
            // as its first element.
            Cameras = new CameraCollection();

            SearchCamerasCommand = new RelayCommandAsync(RefreshCamerasAsync);
            ShowTroubleshootingCommand = new RelayCommand(ShowTroubleshooting);
            // Enabled only while the filter holds text, so an empty filter cannot be cleared
            // again.
            ClearFilterCommand = new RelayCommand(() => FilterText = string.Empty, () => !string.IsNullOrEmpty(FilterText));

            // The add item receives the same Append callbacks used by discovery, so manually added
            // cameras go through the same duplicate checks and state replacements.
            var parameters = new AddCameraItemViewModelParameters(AppendCameraItem, AppendPasswordItem, AppendInvalidItem, AddDiscoveredInternetItem);

            addCameraItem = addCameraItemProvider(parameters);

            // Adding it first keeps it at the start of the list and makes Cameras.Count one larger
            // than the number of real camera entries.
            Cameras.Add(addCameraItem);
            // Enabled only while the add item's popup is open; executing it closes that popup.
            ClosePopupCommand = new RelayCommand(() => addCameraItem.IsPopupOpen = false, () => addCameraItem.IsPopupOpen);
        }

        public ICommand ClosePopupCommand { get; private set; }

        public string Description
        {
            get
            {
                // Count - 1 excludes the add item; for example, with the add item plus four
                // entries, two of them selected, the message gets 2 and 4.
                if (SelectedCameras.Any())
                    return Resources.AddCamera_StatusMessage.FormatUI(Cameras.Count(cam => cam.IsSelected), Cameras.Count - 1);

                // A collection of one holds only the add item, so nothing has been found yet;
                // CanRefresh is false while a search is in progress.
                if (!CanRefresh && Cameras.Count <= 1)
                    return Resources.AddCamera_Searching;

                if (Cameras.Count <= 1)
                    return Resources.AddCamera_NoCamerasFound;

                return Resources.AddCameras_NoCamerasSelected.FormatUI();
            }
        }

        public string SearchInformation
        {
            get
            {
                if (!CanRefresh)
                    return Resources.AddCamera_Searching;

                return Resources.AddCamera_SearchFinished;
            }
        }

        public ICameraCollection Cameras { get; private set; }

        public override HelpId HelpId
        {
            get { return HelpId.CreateSiteWizard; }
        }

        public bool CanRefresh
        {
            get { return Get<bool>(); }
            // Every change raises notifications for all properties, so Description,
            // SearchInformation, ProgressVisibility and the warning visibility all refresh
            // together when a search starts or ends.
            private set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public string FilterText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ICommand SearchCamerasCommand { get; private set; }

        public ICommand ShowTroubleshootingCommand { get; private set; }

        public ICommand ClearFilterCommand { get; private set; }

        public Visibility ProgressVisibility
        {
            get { return notSearching ? Visibility.Hidden : Visibility.Visible; }
        }

        public Visibility StaticInterfaceWarningVisibility
        {
            get
            {
                // Shown only when no search is running and the discovery service reports a static
                // network interface.
                return CanRefresh && deviceDiscoveryService.IsStaticNetworkInterfaceAvailable() ?
                    Visibility.Visible :
                    Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only ready camera items count; password, invalid and discovered entries can never be
        /// selected here.
        /// </summary>
        private IEnumerable<ICameraItemViewModel> SelectedCameras => Cameras.GetCameraItems().Where(camera => camera.IsSelected);

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult)
        {
            // The remaining steps run only when the add item reports that its suggested
            // credentials were refreshed; the password field below is stored either way.
            if (addCameraItem.RefreshSuggestedCredentials(configurationResult.Password))
            {
                // Pending discovered items restart with the new password instead of finishing with
                // the old one.
                foreach (var camera in Cameras.GetDiscoveredItems())
                    camera.ResetPasswordAndCancelConnect(configurationResult.Password);

                // ToList takes a snapshot because Replace changes the collection while it is being
                // walked; internet cameras go back to the password state so that they are checked
                // again with the new credentials.
                foreach (var camera in Cameras.GetCameraItems().ToList())
                {
                    if (camera.InternetCameraInfo != null)
                    {
                        var parameters = new PasswordItemViewModelParameters(camera.Address, camera.Port, camera.SerialNumber, AppendCameraItem, AppendInvalidItem,
                            camera.InternetCameraInfo, false);
                        var passwordCamera = passwordItemProvider(parameters);
                        Cameras.Replace(camera, passwordCamera);
                    }
                }

                // Password items from another site become discovered items carrying the new
                // password and are then connected again through the discovered-item path.
                foreach (var passwordPortCamera in Cameras.GetPasswordItems().ToList())
                {
                    if (passwordPortCamera.InternetCameraInfo != null && passwordPortCamera.InternetCameraInfo.IsAddedFromOtherSite)
                    {
                        var parameters = new DiscoveredItemViewModelParameters(
                            passwordPortCamera.Address,
                            passwordPortCamera.Port, 
                            passwordPortCamera.InternetCameraInfo.VideoSourceIndex,
                            passwordPortCamera.SerialNumber,
                            configurationResult.Password,
                            AppendCameraItem, AppendPasswordItem, AppendInvalidItem,
                            passwordPortCamera.InternetCameraInfo,
                            true,
                            true);

                        var item = discoveryItemProvider(parameters);

                        ReplaceAndUpdateItemInCameras(passwordPortCamera, item);
                        continue;
                    }
                    
                    // Directly start password resolving isn't possible on cameras on the other site since the connection to the camera needs to be done from the other site.
                    passwordPortCamera.RefreshSuggestedCredentialsAsync(configurationResult.Password).FailOnFaulted();
                }
            }
            password = configurationResult.Password;
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
            // OfType drops the add item and any non-camera entries; IsSelected is read from the
            // general item type before that filter is applied.
            var selectedCameras = Cameras.Where(camera => camera.IsSelected).OfType<ICameraItemViewModel>().ToList();

            // The result list is rebuilt only on a real change, so going back and forward without
            // changing the selection keeps the existing WizardCamera entries.
            if (HasSelectedCamerasChanged(configurationResult.AddedCameras, selectedCameras))
            {
                configurationResult.AddedCameras.Clear();

                foreach (var selectedCamera in selectedCameras)
                {
                    configurationResult.AddedCameras.Add(
                        new WizardCamera(selectedCamera.Name,
                                            selectedCamera.Address,
                                            selectedCamera.Port,
                                            selectedCamera.SerialNumber,
                                            selectedCamera.Credentials,
                                            selectedCamera.VideoSourceIndex,
                                            selectedCamera.ModelName,
                                            selectedCamera.HasPirSupport,
                                            selectedCamera.VideoSourceCount > OneVideoSourceCount,
                                            selectedCamera.IsMultipleViewDevice,
                                            selectedCamera.FirmwareVersion,
                                            selectedCamera.LocalAddressInOriginalSite,
                                            selectedCamera.IsAddedFromOtherSite));
                }
            }
        }

        public override bool OnNavigatingToNext()
        {
            // With nothing selected the user must confirm moving on; the dialog defaults to No,
            // and any answer other than Yes keeps the page open.
            if (!SelectedCameras.Any())
            {
                var result = viewService.ShowMessageBox(this, Resources.AddCamera_NoCamerasSelected, Resources.AddCamera_Title, MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.No);
                return result == MessageBoxResult.Yes;
            }

            return true;
        }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();

            // The filter is cleared on every load, so entries hidden by an earlier filter are
            // shown again.
            FilterText = string.Empty;
            RegisterKeyListeners();
            // Both handlers are attached before discovery starts so that items added during the
            // search are filtered and reported as they arrive.
            Cameras.SelectedItemChanged += OnSelectedItemChanged;
            Cameras.CollectionChanged += OnCameraCollectionChanged;
            await SyncAndDiscoverAsync();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            UnregisterKeyListeners();
            Cameras.SelectedItemChanged -= OnSelectedItemChanged;
            Cameras.CollectionChanged -= OnCameraCollectionChanged;

            // Each item gets its own unload call after the page handlers are detached.
            foreach (var item in Cameras)
            {
                item.OnUnloaded();
            }
        }

        private void OnFilterTextChanged(string filterText)
        {
            // Delegates the visibility decision per entry to the collection, which sets each
            // item's FilterVisibility.
            Cameras.FilterOn(filterText);
        }

        private async Task SyncAndDiscoverAsync()
        {
            // call sync and discover async which wait for connection for x seconds. Ok to continue even if connection is missing.
            var startDiscoveryTask = StartDiscoveryAsync();
            // Local discovery, the internet camera download and the site sync are started together
            // and run in parallel rather than one after another.
            var updateTask = internetCameraDownloadService.UpdateAsync();
            var syncTask = internetSiteSyncService.SynchronizeCurrentSiteAsync(false, CancellationToken.None);

            // Only a TelvonexWebException is caught and logged as a warning, so a failed sync does
            // not stop the page from loading; any other exception raised through WhenAll reaches
            // OnLoadedAsync.
            try
            {
                await Task.WhenAll(startDiscoveryTask, updateTask, syncTask);
            }
            catch (TelvonexWebException ex)
            {
                Log.Warn("Failed to synchronize current site with SolmeBex. {0}", ex);
            }
        }

        private void RegisterKeyListeners()
        {
            // Ctrl+A toggles between selecting and deselecting all visible camera items, and each
            // handler returns true; both listeners are registered with this page as owner.
            globalKeyboardService.RegisterKeyListener(new KeyGesture(Key.A, ModifierKeys.Control), () =>
            {
                Task.Run(() => SelectDeselectAllCameraItems()).Wait();
                return true;
            }, this);

            globalKeyboardService.RegisterKeyListener(new KeyGesture(Key.F, ModifierKeys.Control), () =>
            {
                viewService.SetFocus(this, FilterBoxElementName);
                return true;
            }, this);
        }

        private void UnregisterKeyListeners()
        {
            // Removal uses the same gestures and owner as RegisterKeyListeners, so both sets must
            // be changed together.
            globalKeyboardService.UnregisterKeyListener(new KeyGesture(Key.A, ModifierKeys.Control), this);
            globalKeyboardService.UnregisterKeyListener(new KeyGesture(Key.F, ModifierKeys.Control), this);
        }

        /// <summary>
        /// True when no selected camera is visible under the current filter, which also holds when
        /// nothing is selected at all, because All returns true for an empty sequence; in that case
        /// Ctrl+A selects, otherwise it deselects.
        /// </summary>
        private bool IsSelectAll()
        {
            return SelectedCameras
                .All(camera => camera.FilterVisibility != Visibility.Visible);
        }

        private async Task RefreshCamerasAsync()
        {
            // A refresh while a search is running does nothing, so searches never overlap.
            if (notSearching)
            {
                Log.Info("ControlEvent - Refresh Cameras");
                CleanupCameras();
                await Task.Run(() => StartDiscoveryAsync());
            }
        }

        /// <summary>
        /// Entries from local discovery are dropped so that the next search can find them again,
        /// while internet entries stay; discovered internet entries are reconnected in the
        /// background rather than removed.
        /// </summary>
        private void CleanupCameras()
        {
            // ToList takes a snapshot because Remove changes the collection during the loop.
            foreach (var invalidItem in Cameras.GetInvalidItems().ToList())
            {
                if (invalidItem.InternetCameraInfo == null)
                {
                    Cameras.Remove(invalidItem);
                }
            }

            foreach (var discoveredItem in Cameras.GetDiscoveredItems().ToList())
            {
                if (discoveredItem.InternetCameraInfo == null)
                {
                    Cameras.Remove(discoveredItem);
                }
                else
                {
                    RefreshItemAsync(discoveredItem).FailOnFaulted();
                }
            }
        }

        /// <summary>
        /// The status returned by the connection attempt is written back onto the item.
        /// </summary>
        private static async Task RefreshItemAsync(IDiscoveredItemViewModel item)
        {
            item.Status = await item.ConnectAsync();
        }

        private void ShowTroubleshooting()
        {
            Log.Info("ControlEvent - Showing troubleshooting");
            helpService.ShowHelp(this, HelpId.AddCameraTroubleShooting);
        }
        
        private void SelectDeselectAllCameraItems()
        {
            if (IsSelectAll())
            {
                Log.Info("Selecting all camera items.");
                SelectAllCameraItems();
            }
            else
            {
                Log.Info("Deselecting all camera items.");
                DeselectAllCameraItems();
            }
        }

        private void SelectAllCameraItems()
        {
            // The array snapshot protects the loop from collection changes, and the limit is
            // checked before each item, so selection stops as soon as the site is full; an early
            // return leaves isSelectingDiscoveredCameras unchanged.
            foreach (var cameraItem in Cameras.GetCameraItems().ToArray())
            {
                if (IsMaxNbrOfCamerasReached())
                    return;

                // Items hidden by the filter are skipped, so Ctrl+A acts only on what the user can
                // see.
                if (cameraItem.FilterVisibility == Visibility.Visible)
                {
                    cameraItem.IsSelected = true;
                }
            }

            isSelectingDiscoveredCameras = true;
        }

        private void DeselectAllCameraItems()
        {
            foreach (var item in Cameras.GetCameraItems().ToArray())
            {
                // Read-only items keep their selection, and hidden items are skipped.
                if ((item.FilterVisibility == Visibility.Visible) && !item.IsReadOnly)
                {
                    item.IsSelected = false;
                }
            }

            // Clearing the flag only while discovered items are still pending keeps cameras that
            // connect later from being selected again behind the user's back.
            if (Cameras.GetDiscoveredItems().Any())
            {
                isSelectingDiscoveredCameras = false;
            }
        }

        /// <summary>
        /// Treats the lists as equal when the counts match and every added camera has a selected
        /// camera with the same serial number, video source index and name; for example, renaming
        /// one selected camera makes this return true.
        /// </summary>
        private static bool HasSelectedCamerasChanged(IList<WizardCamera> addedCameras, List<ICameraItemViewModel> selectedCameras)
        {
            if (addedCameras.Count != selectedCameras.Count)
                return true;

            foreach (var addedCamera in addedCameras)
            {
                // Copies the loop variable into a local that the lambda below captures.
                var selectedCamera = addedCamera;
                if (!selectedCameras.Contains(camera => (camera.SerialNumber == selectedCamera.SerialNumber) && (camera.VideoSourceIndex == selectedCamera.VideoSourceIndex) && (camera.Name == selectedCamera.Name)))
                    return true;
            }
            return false;
        }

        private async Task StartDiscoveryAsync()
        {
            // The flag is changed before CanRefresh so that the notifications raised by CanRefresh
            // already see the new ProgressVisibility.
            if (notSearching)
            {
                notSearching = false;
                CanRefresh = false;

                try
                {
                    using (var cts = new CancellationTokenSource())
                    {
                        cts.CancelAfter(DiscoveryDuration);
                        // The discovery service calls AddDiscoveredItem for each device it finds
                        // until the token cancels after DiscoveryDuration.
                        await deviceDiscoveryService.GetDeviceAddressesAsync(AddDiscoveredItem, cts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is the normal end of a timed search, so it is only logged.
                    Log.Info("Search stopped");
                }

                // Both flags are restored after the search ends or is cancelled, which enables
                // refresh and hides the progress indicator.
                notSearching = true;
                CanRefresh = true;
            }
        }

        /// <summary>
        /// Used by the add item for cameras from the internet service; unlike local discovery, it
        /// keeps the camera's own video source index and internet info.
        /// </summary>
        private void AddDiscoveredInternetItem(DeviceConnectionInfo deviceConnectionInfo, InternetCameraInfo internetCameraInfo)
        {
            var parameters = new DiscoveredItemViewModelParameters(
                deviceConnectionInfo.Address,
                deviceConnectionInfo.Port,
                internetCameraInfo.VideoSourceIndex,
                deviceConnectionInfo.SerialNumber,
                password,
                AppendCameraItem, AppendPasswordItem, AppendInvalidItem,
                internetCameraInfo,
                true,
                internetCameraInfo.IsAddedFromOtherSite);

            AppendDiscoveredItem(parameters);
        }

        /// <summary>
        /// Local discovery knows only the endpoint and serial, so the item starts at video source 0
        /// and uses the current password.
        /// </summary>
        private void AddDiscoveredItem(DeviceConnectionInfo deviceConnectionInfo)
        {
            var parameters = new DiscoveredItemViewModelParameters(
                deviceConnectionInfo.Address,
                deviceConnectionInfo.Port,
                videoSourceIndex: 0,
                serialNumber: deviceConnectionInfo.SerialNumber,
                credentials: password,
                appendCameraItem: AppendCameraItem,
                appendPasswordProtectedItem: AppendPasswordItem,
                appendInvalidItem: AppendInvalidItem);

            AppendDiscoveredItem(parameters);
        }

        private void AppendDiscoveredItem(DiscoveredItemViewModelParameters parameters)
        {
            // Filter out already discovered items to filter out internet cameras duplication due to multiple services and local discovery (when local discovery is turned off).
            // But make sure the item with correct localip is added if the camera responds to local discovery but has wrong local ip according to my sites.
            if (parameters.InternetCameraInfo == null)
            {
                // An entry at the same address and port, in any state, makes a local result a
                // duplicate.
                if (Cameras.FindPasswordItem(parameters.Address, parameters.Port) != null ||
                    Cameras.FindCameraItem(parameters.Address, parameters.Port) != null ||
                    Cameras.FindDiscoveredItem(parameters.Address, parameters.Port) != null ||
                    Cameras.FindInvalidItem(parameters.Address, parameters.Port) != null)
                {
                    return; // Ignore duplicates.
                }
            }
            
            // The item is created before the checks below because both the replace paths and the
            // insert path need it.
            var item = discoveryItemProvider(parameters);

            if (parameters.InternetCameraInfo != null)
            {
                // A newer result for the same internet camera replaces the older discovered entry
                // in place.
                var existingItem = Cameras.FindDiscoveredInternetItem(parameters.InternetCameraInfo);
                if (existingItem != null)
                {
                    Cameras.Replace(existingItem, item);
                    return;
                }

                // An internet camera that was invalid before but answers now replaces its invalid
                // entry, matched by serial number.
                var notDiscoveredItem = Cameras.FindInvalidInternetItem(parameters.InternetCameraInfo.SerialNumber);
                if (notDiscoveredItem != null)
                {
                    Cameras.Replace(notDiscoveredItem, item);
                    return;
                }
            }

            AddAndUpdateItem(item, parameters.IsManuallyAdded);
        }

        /// <summary>
        /// Returns false when the endpoint already holds a password, ready or invalid entry; a
        /// discovered entry is left out of this check because it is the entry being upgraded.
        /// </summary>
        private bool AppendPasswordItem(PasswordItemViewModelParameters parameters)
        {
            // Camera has already been added or is invalid, so ignore it.
            if (Cameras.FindPasswordItem(parameters.Address, parameters.Port) != null ||
                Cameras.FindCameraItem(parameters.Address, parameters.Port) != null ||
                Cameras.FindInvalidItem(parameters.Address, parameters.Port) != null)
            {
                return false;
            }

            var newPasswordItem = passwordItemProvider(parameters);

            var existingItem = Cameras.FindDiscoveredItem(parameters.Address, parameters.Port);
            // A discovered entry at the same endpoint is replaced in place; only when none exists
            // is the password item inserted and logged.
            if (!ReplaceAndUpdateItemInCameras(existingItem, newPasswordItem))
            {
                AddAndUpdateItem(newPasswordItem, parameters.IsManuallyAdded);

                Log.Info("Added password protected camera with address {0}:{1}", parameters.Address, parameters.Port);
            }

            return true;
        }

        private bool AppendCameraItem(CameraItemViewModelParameters parameters)
        {
            // A camera already on the site, matched by serial number and video source index, is
            // never offered again.
            if (cameraService.Cameras.Contains(
                    cam => cam.SerialNumber == parameters.SerialNumber && cam.VideoSourceIndex == parameters.VideoSourceIndex))
            {
                return false; // Camera has already been added, so ignore it.
            }

            // Matching uses serial and video source index, so the other video sources of a
            // multi-source camera at the same address are still accepted.
            if (Cameras.FindCamera(parameters.SerialNumber, parameters.VideoSourceIndex) != null ||
                Cameras.FindInvalidItem(parameters.Address, parameters.Port) != null)
            {
                return false;
            }

            var newCameraItemViewModel = cameraItemProvider(parameters);

            // Selection is decided before the item enters the collection, so the limit check
            // counts only cameras selected earlier.
            SetCameraSelection(newCameraItemViewModel);

            // A ready camera replaces the discovered entry first and then a password entry at the
            // same endpoint. For a two-source camera, the first source replaces the discovered
            // entry; the second finds neither entry and is inserted.
            var existingCamera = 
                Cameras.FindDiscoveredItem(parameters.Address, parameters.Port);
            if (ReplaceAndUpdateItemInCameras(existingCamera, newCameraItemViewModel))
            {
                return true;
            }

            var existingPasswordItem = 
                Cameras.FindPasswordItem(parameters.Address, parameters.Port);
            if (ReplaceAndUpdateItemInCameras(existingPasswordItem, newCameraItemViewModel))
            {
                return true;
            }

            AddAndUpdateCamera(newCameraItemViewModel, parameters.IsManuallyAdded);

            return true;
        }

        private void SetCameraSelection(ICameraItemViewModel newCameraItem)
        {
            bool maxCameraCountReached = IsMaxNbrOfCamerasReached();

            // Select the camera automatically unless you have unselected cameras or if it's a camera that has multiple video devices (AKA multicam/multichip)
            newCameraItem.IsSelected = isSelectingDiscoveredCameras && !maxCameraCountReached && (newCameraItem.InternetCameraInfo != null || !newCameraItem.IsMultipleViewDevice); 
            // Once the limit is reached, the new camera stays unselected and locked, and all other
            // unselected cameras are locked too.
            newCameraItem.IsReadOnly = maxCameraCountReached;

            // When no discovered items are pending, auto-selection turns back on for later
            // searches, which undoes an earlier deselect-all.
            if (!Cameras.GetDiscoveredItems().Any())
            {
                isSelectingDiscoveredCameras = true;
            }

            if (maxCameraCountReached)
            {
                SetUnselectedCamerasReadOnly(value: true);
            }
        }

        /// <summary>
        /// Returns false when the endpoint already holds a ready or invalid entry.
        /// </summary>
        private bool AppendInvalidItem(InvalidItemViewModelParameters parameters)
        {
            if ((Cameras.FindCameraItem(parameters.Address, parameters.Port) != null) ||
                (Cameras.FindInvalidItem(parameters.Address, parameters.Port) != null))
                return false; // Camera has already been added or is invalid, so ignore it.

            var newInvalidItem = invalidItemProvider(parameters);
            var existingPasswordItem = Cameras.FindPasswordItem(parameters.Address, parameters.Port);
            // A password entry is swapped directly in the collection, without the add-item updates
            // that ReplaceAndUpdateItemInCameras sends.
            if (existingPasswordItem != null)
            {
                Cameras.Replace(existingPasswordItem, newInvalidItem);
                return true;
            }

            var existingItem = Cameras.FindDiscoveredItem(parameters.Address, parameters.Port);
            if (ReplaceAndUpdateItemInCameras(existingItem, newInvalidItem))
            {
                return true;
            }

            AddAndUpdateItem(newInvalidItem, parameters.IsManuallyAdded);

            Log.Info("Added invalid item with address {0}:{1} and status: {2}", parameters.Address, parameters.Port, parameters.Status);

            return true;
        }

        /// <summary>
        /// Unlike AddAndUpdateItem, this also logs the endpoint of the added camera.
        /// </summary>
        private void AddAndUpdateCamera(ICameraItemViewModel newCamera, bool isManuallyAdded)
        {
            // The collection chooses the position and takes the manual-add flag into account when
            // it does.
            Cameras.InsertAtAppropriateIndex(newCamera, isManuallyAdded);
            Log.Info("Added camera with address {0}:{1}", newCamera.Address, newCamera.Port);
            addCameraItem.UpdateDiscoveredCamera(newCamera);
        }

        private void AddAndUpdateItem(IItemViewModel newItem, bool isManuallyAdded)
        {
            Cameras.InsertAtAppropriateIndex(newItem, isManuallyAdded);
            addCameraItem.UpdateDiscoveredCamera(newItem);
        }

        private bool ReplaceAndUpdateItemInCameras(IItemViewModel oldItem, IItemViewModel newItem)
        {
            // A null old item returns false so that callers fall back to inserting the new item.
            if (oldItem == null)
                return false;

            Cameras.Replace(oldItem, newItem);
            // The add item receives the whole collection and then the new item, so its record of
            // discovered cameras stays in step with the replacement.
            addCameraItem.ReplaceDiscoveredCameras(Cameras);
            addCameraItem.UpdateDiscoveredCamera(newItem);
            return true;
        }

        private bool IsMaxNbrOfCamerasReached()
        {
            // count cameras already added plus selected ones
            int count = SelectedCameras.Count() + cameraService.Cameras.Count();
            return camerasPerSiteLimitService.CameraLimitReached(count);
        }

        private void OnCameraCollectionChanged(object sender, EventArgs args)
        {
            // The filter is applied again so that entries added or replaced after filtering still
            // follow the current filter text.
            Cameras.FilterOn(FilterText);
            NotifyAllPropertiesChanged();
        }

        private void OnSelectedItemChanged(object sender, SelectionStateChangedEventArgs e)
        {
            bool maxCameraCountReached = IsMaxNbrOfCamerasReached();

            // Selecting a camera that reaches the limit locks every unselected camera.
            if ((e.Action == SelectionAction.Select) && maxCameraCountReached)
            {
                // Look through all cameras and mark all non-selected cameras as read-only
                SetUnselectedCamerasReadOnly(value: true);
            }

            // Unselecting a camera that brings the count under the limit unlocks them again;
            // selected cameras are never changed here.
            if ((e.Action == SelectionAction.Unselect) && !maxCameraCountReached)
            {
                // Look through all cameras and mark all non-selected cameras as writable
                SetUnselectedCamerasReadOnly(value: false);
            }

            NotifyAllPropertiesChanged();
        }

        private void SetUnselectedCamerasReadOnly(bool value)
        {
            // Only unselected cameras whose read-only state differs are changed, which avoids
            // needless property changes.
            foreach (var camera in Cameras.GetCameraItems().Where(camera => !camera.IsSelected && camera.IsReadOnly != value))
            {
                camera.IsReadOnly = value;
            }
        }
    }
}
