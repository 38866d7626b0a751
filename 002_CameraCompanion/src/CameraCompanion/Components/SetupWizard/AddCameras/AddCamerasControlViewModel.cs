/*
 * Builds the list of cameras a setup wizard page offers to add, filling it from a timed network
 * discovery that runs alongside an internet camera download and a site sync. Every entry lives in
 * one Cameras collection whose first entry is the add-camera item. The other entries are
 * discovered, password, camera or invalid items, and they move between these kinds through the
 * Append callbacks handed to each item. Each callback looks up existing entries by address and
 * port, or by serial number and video source, and then either replaces an entry in place or
 * inserts a new one. Selection is capped by the camera limit service, which toggles read-only on
 * unselected camera items. Selected camera items are copied into the configuration result;
 * OnUnloaded undoes what OnLoadedAsync registers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Extensions;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Web;
using Common.Help;
using Common.KeyboardManagement;
using System.Reactive;
using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;
using CameraCompanion.SetupWizard;
using CameraCompanion.Properties;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Cameras.AddCameras;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Old code. Fix when possible.")]
    public class AddCamerasControlViewModel : WizardPageViewModelBase, IAddCamerasControlViewModel
    {
        /// <summary>
        /// Threshold for the multiple-video-sources flag given to WizardCamera: a VideoSourceCount
        /// of 2 gives true, a count of 1 gives false.
        /// </summary>
        private const int OneVideoSourceCount = 1;
        /// <summary>
        /// Element name passed to the view service's SetFocus when Ctrl+F is pressed.
        /// </summary>
        private const string FilterBoxElementName = "FilterTextBox";

        /// <summary>
        /// Discovery is cancelled after this time through CancelAfter, which ends the search and
        /// re-enables refresh.
        /// </summary>
        private static readonly TimeSpan DiscoveryDuration = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Stays the first entry of Cameras for the page's lifetime, which is why Description
        /// subtracts one from the count; it is told about every item that is inserted or replaced.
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
        private readonly ICamerasPerSiteLimitService cameraLimitService;
        private readonly IGlobalKeyboardService globalKeyboardService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        /// <summary>
        /// Guards StartDiscoveryAsync and RefreshCamerasAsync so two discoveries never overlap, and
        /// drives ProgressVisibility; it is false only while a discovery is running.
        /// </summary>
        private bool notSearching = true;
        /// <summary>
        /// Decides whether newly appended camera items are auto-selected; deselect-all clears it
        /// while discovered items are still pending, and select-all or an empty set of discovered
        /// items sets it again.
        /// </summary>
        private bool isSelectingDiscoveredCameras = true;
        /// <summary>
        /// Last password from ApplyConfigurationResult, handed to each new discovered item; it
        /// stays null until that method has run.
        /// </summary>
        private string password;

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Existing code when enabling rule, fix when appropriate.")]
        public AddCamerasControlViewModel(
            Func<AddCameraItemViewModelParameters, IAddCameraItemViewModel> addCameraItemProvider,
            Func<CameraItemViewModelParameters, ICameraItemViewModel> cameraItemProvider,
            Func<PasswordItemViewModelParameters, IPasswordItemViewModel> passwordItemProvider,
            Func<InvalidItemViewModelParameters, IInvalidItemViewModel> invalidItemProvider,
            Func<DiscoveredItemViewModelParameters, IDiscoveredItemViewModel> discoveryItemProvider,
            IDeviceDiscoveryService deviceDiscoveryService,
            ICameraService cameraService,
            IViewService viewService,
            IHelpService helpService,
            IInternetCameraDownloadService internetCameraDownloadService,
            ICamerasPerSiteLimitService cameraLimitService,
            IGlobalKeyboardService globalKeyboardService,
            IInternetSiteSyncService internetSiteSyncService)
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
            this.cameraLimitService = cameraLimitService;
            this.globalKeyboardService = globalKeyboardService;
            this.internetSiteSyncService = internetSiteSyncService;

            // The collection must exist before the add-camera item is created and appended to it
            // below.
            Cameras = new CameraCollection();
            SearchCamerasCommand = new RelayCommandAsync(RefreshCamerasAsync);
            ShowTroubleshootingCommand = new RelayCommand(ShowTroubleshooting);

            // Enabled only while a filter is typed, so clearing an empty filter is not offered.
            ClearFilterCommand = new RelayCommand(() => FilterText = string.Empty, () => !string.IsNullOrEmpty(FilterText));

            // The add-camera item gets the same append callbacks the discovered items use, so
            // manually entered cameras go through the same duplicate checks and replacements.
            var argument = new AddCameraItemViewModelParameters(
                AppendCameraItem,
                AppendPasswordItem,
                AppendInvalidItem,
                AddDiscoveredInternetItem);

            addCameraItem = addCameraItemProvider.Invoke(argument);
            // Being appended first makes it the one non-camera entry counted by Cameras.Count.
            Cameras.Add(addCameraItem);

            // Enabled only while the add-camera popup is open.
            ClosePopupCommand = new RelayCommand(
                () => addCameraItem.IsPopupOpen = false,
                () => addCameraItem.IsPopupOpen);
        }

        public ICommand ClosePopupCommand { get; private set; }

        public string Description
        {
            get
            {
                // With at least one selected camera item, formats selected-of-total without the
                // add-camera item; for example, 5 entries with 2 selected gives (2, 4).
                if (SelectedCameras.Any())
                {
                    return Resources.AddCamera_StatusMessage.FormatUI(
                        Cameras.Where(cam => cam.IsSelected).Count(),
                        Cameras.Count - 1);
                }

                // Discovery is still running and only the add-camera item is present.
                if (!CanRefresh && (Cameras.Count <= 1))
                {
                    return Resources.AddCamera_Searching;
                }

                // Discovery finished and nothing besides the add-camera item was found.
                if (Cameras.Count <= 1)
                {
                    return Resources.AddCamera_NoCamerasFound;
                }

                return Resources.AddCameras_NoCamerasSelected.FormatUI();
            }
        }

        public string SearchInformation
        {
            get
            {
                // CanRefresh is false from the start of discovery until it ends, so it doubles as
                // the searching flag here.
                if (!CanRefresh)
                {
                    return Resources.AddCamera_Searching;
                }

                return Resources.AddCamera_SearchFinished;
            }
        }

        public ICameraCollection Cameras { get; private set; }

        public override HelpId HelpId
        {
            get { return HelpId.AddCamerasPage; }
        }

        public bool CanRefresh
        {
            get { return Get<bool>(); }
            // Raises change for every property, because Description, SearchInformation,
            // ProgressVisibility and the warning visibility are all computed from fields that
            // change together with this one.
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
            // Reads a plain field that raises no event itself; the view learns of changes through
            // the notification raised by the CanRefresh setter, which StartDiscoveryAsync sets
            // right after changing notSearching. Hidden keeps the space in the layout.
            get { return notSearching ? Visibility.Hidden : Visibility.Visible; }
        }

        public Visibility StaticInterfaceWarningVisibility
        {
            get
            {
                // Shown only after a search has finished and only when a static network interface
                // is available.
                if (!CanRefresh || !deviceDiscoveryService.IsStaticNetworkInterfaceAvailable())
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        private IEnumerable<ICameraItemViewModel> SelectedCameras
        {
            // Only camera items count as selected; discovered, password and invalid items are
            // never included.
            get { return Cameras.GetCameraItems().Where(camera => camera.IsSelected); }
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult)
        {
            // The rest of this block runs only when the add-camera item reports that the suggested
            // credentials changed; the password is stored either way.
            if (addCameraItem.RefreshSuggestedCredentials(configurationResult.Password))
            {
                // Discovered items pick up the new password and drop any pending connection
                // attempt.
                foreach (var discoveredItem in Cameras.GetDiscoveredItems())
                {
                    discoveredItem.ResetPasswordAndCancelConnect(configurationResult.Password);
                }

                // Snapshot with ToList because Replace changes the collection during the loop;
                // internet-backed camera items go back to password items so they are checked again
                // with the new credentials.
                foreach (var cameraItem in Cameras.GetCameraItems().ToList())
                {
                    if (cameraItem.InternetCameraInfo != null)
                    {
                        var passwordParameters = new PasswordItemViewModelParameters(
                            cameraItem.Address,
                            cameraItem.Port,
                            cameraItem.SerialNumber,
                            AppendCameraItem,
                            AppendInvalidItem,
                            cameraItem.InternetCameraInfo,
                            false);

                        var passwordItem = passwordItemProvider(passwordParameters);
                        Cameras.Replace(cameraItem, passwordItem);
                    }
                }

                // This snapshot also holds the password items just created above, so an internet
                // camera from another site goes from camera to password to discovered item within
                // one call.
                foreach (var passwordItem in Cameras.GetPasswordItems().ToList())
                {
                    if (passwordItem.InternetCameraInfo != null && passwordItem.InternetCameraInfo.IsAddedFromOtherSite)
                    {
                        var parameters = new DiscoveredItemViewModelParameters(
                            passwordItem.Address,
                            passwordItem.Port,
                            passwordItem.InternetCameraInfo.VideoSourceIndex,
                            passwordItem.SerialNumber,
                            configurationResult.Password,
                            AppendCameraItem,
                            AppendPasswordItem,
                            AppendInvalidItem,
                            passwordItem.InternetCameraInfo,
                            true,
                            true);

                        var discoveredItem = discoveryItemProvider(parameters);
                        ReplaceAndUpdateItemInCameras(passwordItem, discoveredItem);
                    }
                    else
                    {
                        // Not awaited; local password items retry with the new credentials in the
                        // background.
                        passwordItem.RefreshSuggestedCredentialsAsync(configurationResult.Password).FailOnFaulted();
                    }
                }
            }

            password = configurationResult.Password;
        }

        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
            // IsSelected is checked on every entry and OfType then keeps only camera items.
            var selectedCameras = Cameras
                .Where(camera => camera.IsSelected)
                .OfType<ICameraItemViewModel>()
                .ToList();

            // AddedCameras is rebuilt only when the selection differs from what it already holds.
            if (HasSelectedCamerasChanged(configurationResult.AddedCameras, selectedCameras))
            {
                configurationResult.AddedCameras.Clear();
                foreach (var camera in selectedCameras)
                {
                    configurationResult.AddedCameras.Add(new WizardCamera(
                        camera.Name,
                        camera.Address,
                        camera.Port,
                        camera.SerialNumber,
                        camera.Credentials,
                        camera.VideoSourceIndex,
                        camera.ModelName,
                        camera.HasPirSupport,
                        camera.VideoSourceCount > OneVideoSourceCount,
                        camera.IsMultipleViewDevice,
                        camera.FirmwareVersion,
                        camera.LocalAddressInOriginalSite,
                        camera.IsAddedFromOtherSite));
                }
            }
        }

        public override bool OnNavigatingToNext()
        {
            // With nothing selected, the user confirms in a Yes/No box that defaults to No;
            // navigation goes on only on Yes.
            if (!SelectedCameras.Any())
            {
                var result = viewService.ShowMessageBox(
                    this,
                    Resources.AddCamera_NoCamerasSelected,
                    Resources.AddCamera_Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Asterisk,
                    MessageBoxResult.No);

                return result == MessageBoxResult.Yes;
            }

            return true;
        }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();

            // Listeners and event handlers registered here are removed in OnUnloaded.
            RegisterKeyListeners();

            Cameras.SelectedItemChanged += OnSelectedItemChanged;
            Cameras.CollectionChanged += OnCameraCollectionChanged;

            // Set before discovery starts so the page shows the searching state at once;
            // notSearching is reset to true so StartDiscoveryAsync passes its guard.
            CanRefresh = false;
            notSearching = true;

            // The filter is applied 300 ms after typing stops, and only when the text actually
            // changed.
            this.ToObservable(vm => vm.FilterText)
                .Throttle(TimeSpan.FromMilliseconds(300))
                .DistinctUntilChanged()
                .Subscribe(filterText => Cameras.FilterOn(filterText));

            // Runs on the thread pool without being awaited, so loading the page does not wait for
            // discovery or syncing.
            Task.Run(() => SyncAndDiscoverAsync()).FailOnFaulted();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            UnregisterKeyListeners();

            Cameras.SelectedItemChanged -= OnSelectedItemChanged;
            Cameras.CollectionChanged -= OnCameraCollectionChanged;

            // Every entry is unloaded, including the add-camera item.
            foreach (var camera in Cameras)
            {
                camera.OnUnloaded();
            }
        }

        private void RegisterKeyListeners()
        {
            // Ctrl+A toggles selection of the visible camera items; the work runs on the thread
            // pool, and the listener blocks with Wait until it finishes.
            globalKeyboardService.RegisterKeyListener(
                new KeyGesture(Key.A, ModifierKeys.Control),
                () =>
                    {
                        Task.Run(() =>
                            {
                                SelectDeselectAllCameraItems();               
                            }).Wait();
                            return true;
                    },
                this);
            // Ctrl+F moves focus to the filter box.
            globalKeyboardService.RegisterKeyListener(
                new KeyGesture(Key.F, ModifierKeys.Control),
                () =>
                    {
                        viewService.SetFocus(this, FilterBoxElementName);
                        return true;
                    },
                this);
        }

        private void UnregisterKeyListeners()
        {
            // Removes both gestures registered in RegisterKeyListeners, using the same owner.
            globalKeyboardService.UnregisterKeyListener(new KeyGesture(Key.A, ModifierKeys.Control), this);
            globalKeyboardService.UnregisterKeyListener(new KeyGesture(Key.F, ModifierKeys.Control), this);
        }

        private async Task SyncAndDiscoverAsync()
        {
            // All three tasks are started before any is awaited, so they run together.
            var discoveryTask = StartDiscoveryAsync();

            var internetCameraDownloadTask = internetCameraDownloadService.UpdateAsync();

            var updateSitesTask = internetSiteSyncService.SynchronizeCurrentSiteAsync(false, CancellationToken.None);

            try
            {
                // Only the web exception is caught and logged; any other failure is rethrown by
                // WhenAll to the caller in OnLoadedAsync.
                await Task.WhenAll(discoveryTask, internetCameraDownloadTask, updateSitesTask);
            }
            catch (TelvonexWebException exception)
            {
                Log.Warn("Failed to synchronize current site with SolmeBex. {0}", exception);
            }
        }

        private bool IsSelectAll()
        {
            // True when no selected camera is visible under the current filter, which makes Ctrl+A
            // select. For example, with nothing selected, All over an empty sequence is true.
            return SelectedCameras.All(camera => camera.FilterVisibility != Visibility.Visible);
        }

        private async Task RefreshCamerasAsync()
        {
            // Ignored while discovery is already running.
            if (notSearching)
            {
                Log.Info("ControlEvent - Refresh Cameras");
                // Cleanup runs before the new search so that local invalid and discovered entries
                // found again are not dropped as duplicates.
                CleanupCameras();
                await Task.Run(() => StartDiscoveryAsync());
            }
        }

        private void CleanupCameras()
        {
            var invalidItems = Cameras.GetInvalidItems().ToList();
            foreach (var invalidItem in invalidItems)
            {
                // Invalid items backed by internet camera info are kept; only locally found ones
                // are removed.
                if (invalidItem.InternetCameraInfo == null)
                {
                    Cameras.Remove(invalidItem);
                }
            }

            var discoveredItems = Cameras.GetDiscoveredItems().ToList();
            foreach (var discoveredItem in discoveredItems)
            {
                if (discoveredItem.InternetCameraInfo == null)
                {
                    Cameras.Remove(discoveredItem);
                }
                else
                {
                    // Internet-backed discovered items stay and reconnect in the background
                    // instead of being removed.
                    RefreshItemAsync(discoveredItem).FailOnFaulted();
                }
            }
        }

        private static async Task RefreshItemAsync(IDiscoveredItemViewModel item)
        {
            // The item's status is updated only after its connection attempt completes.
            item.Status = await item.ConnectAsync();
        }

        private void ShowTroubleshooting()
        {
            Log.Info("ControlEvent - Showing troubleshooting");
            helpService.ShowHelp(this, HelpId.TroubleshootingAddCameras);
        }

        private void SelectDeselectAllCameraItems()
        {
            if (IsSelectAll())
            {
                Telvonex.Core.Logging.Log.Info("Selecting all camera items.");
                SelectAllCameraItems();
            }
            else
            {
                Telvonex.Core.Logging.Log.Info("Deselecting all camera items.");
                DeselectAllCameraItems();
            }
        }

        private void SelectAllCameraItems()
        {
            var cameraItems = Cameras.GetCameraItems().ToArray();

            foreach (var cameraItem in cameraItems)
            {
                // Checked before each item, so selection stops as soon as the limit is hit and the
                // remaining items stay unselected. This early return also skips setting
                // isSelectingDiscoveredCameras.
                if (IsMaxNbrOfCamerasReached())
                {
                    return;
                }

                if (cameraItem.FilterVisibility == Visibility.Visible)
                {
                    cameraItem.IsSelected = true;
                }
            }

            isSelectingDiscoveredCameras = true;
        }

        private void DeselectAllCameraItems()
        {
            // Use linq here since the IsSelected setter affects the order of items and will cause a nonsense loop.
            var cameraItems = Cameras.GetCameraItems().ToArray();

            foreach (var cameraItem in cameraItems)
            {
                // Hidden items keep their selection, so a filtered view deselects only what it
                // shows.
                if (cameraItem.FilterVisibility != Visibility.Visible)
                {
                    continue;
                }

                // Read-only items are left as they are.
                if (cameraItem.IsReadOnly)
                {
                    continue;
                }

                cameraItem.IsSelected = false;
            }

            // Auto-select is turned off only while discovered items are still pending, so those
            // cameras arrive unselected.
            if (Cameras.GetDiscoveredItems().Any())
            {
                isSelectingDiscoveredCameras = false;
            }
        }

        private static bool HasSelectedCamerasChanged(IList<WizardCamera> addedCameras, List<ICameraItemViewModel> selectedCameras)
        {
            // A different count always means a change, which avoids the per-camera check.
            if (addedCameras.Count != selectedCameras.Count)
            {
                return true;
            }

            // Each camera already in the result must match a selected camera by serial number,
            // video source index and name, so renaming a camera counts as a change. For example,
            // two cameras with one renamed gives true.
            foreach (var selectedCamera in addedCameras)
            {
                if (!selectedCameras.Contains(
                        camera => camera.SerialNumber == selectedCamera.SerialNumber &&
                                  camera.VideoSourceIndex == selectedCamera.VideoSourceIndex &&
                                  camera.Name == selectedCamera.Name))
                {
                    return true;
                }
            }

            return false;
        }

        private async Task StartDiscoveryAsync()
        {
            // Both flags are set before the await, so a second call during discovery finds
            // notSearching false and does nothing.
            if (notSearching)
            {
                notSearching = false;
                CanRefresh = false;

                try
                {
                    using (var cancellationTokenSource = new CancellationTokenSource())
                    {
                        cancellationTokenSource.CancelAfter(DiscoveryDuration);
                        // AddDiscoveredItem is called for each device found until the token
                        // cancels.
                        await deviceDiscoveryService.GetDeviceAddressesAsync(AddDiscoveredItem, cancellationTokenSource.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation after DiscoveryDuration is the normal end of a search, so the
                    // flags below are reset as usual.
                    Log.Info("Search stopped");
                }

                notSearching = true;
                CanRefresh = true;
            }
        }

        private void AddDiscoveredInternetItem(DeviceConnectionInfo deviceConnectionInfo, InternetCameraInfo internetCameraInfo)
        {
            // Internet cameras carry their own video source index and serial number, and get the
            // stored password as suggested credentials.
            var discoveredItemParameters = new DiscoveredItemViewModelParameters(
                deviceConnectionInfo.Address,
                deviceConnectionInfo.Port,
                internetCameraInfo.VideoSourceIndex,
                deviceConnectionInfo.SerialNumber,
                this.password,
                AppendCameraItem,
                AppendPasswordItem,
                AppendInvalidItem,
                internetCameraInfo,
                true,
                internetCameraInfo.IsAddedFromOtherSite);

            AppendDiscoveredItem(discoveredItemParameters);
        }

        private void AddDiscoveredItem(DeviceConnectionInfo deviceConnectionInfo)
        {
            // Devices found on the local network start at video source 0 and carry no internet
            // camera info.
            var discoveredItemParameters = new DiscoveredItemViewModelParameters(
                deviceConnectionInfo.Address,
                deviceConnectionInfo.Port,
                0,
                deviceConnectionInfo.SerialNumber,
                this.password,
                AppendCameraItem,
                AppendPasswordItem,
                AppendInvalidItem,
                null, // New item, no Telvonex Internet object
                false,
                false);

            AppendDiscoveredItem(discoveredItemParameters);
        }

        private void AppendDiscoveredItem(DiscoveredItemViewModelParameters parameters)
        {
            // A local device is dropped when any entry of any kind already sits at its address and
            // port, which stops repeated discovery from making duplicates.
            if (parameters.InternetCameraInfo == null)
            {
                if (Cameras.FindPasswordItem(parameters.Address, parameters.Port) != null ||
                    Cameras.FindCameraItem(parameters.Address, parameters.Port) != null ||
                    Cameras.FindDiscoveredItem(parameters.Address, parameters.Port) != null ||
                    Cameras.FindInvalidItem(parameters.Address, parameters.Port) != null)
                {
                    return;
                }
            }

            var discoveredItem = discoveryItemProvider.Invoke(parameters);

            if (parameters.InternetCameraInfo != null)
            {
                // An internet camera replaces its earlier discovered entry, or an invalid entry
                // with the same serial number, instead of being added twice.
                var exisitingDiscoveredItem = Cameras.FindDiscoveredInternetItem(parameters.InternetCameraInfo);
                if (exisitingDiscoveredItem != null)
                {
                    Cameras.Replace(exisitingDiscoveredItem, discoveredItem);
                    return;
                }

                var exisitingInvalidItem = Cameras.FindInvalidInternetItem(parameters.InternetCameraInfo.SerialNumber);
                if (exisitingInvalidItem != null)
                {
                    Cameras.Replace(exisitingInvalidItem, discoveredItem);
                    return;
                }
            }

            // Inserted only when nothing was replaced above.
            AddAndUpdateItem(discoveredItem, parameters.IsManuallyAdded);
        }

        private bool AppendPasswordItem(PasswordItemViewModelParameters parameters)
        {
            // Returns false when a password, camera or invalid item already uses this address and
            // port.
            if (Cameras.FindPasswordItem(parameters.Address, parameters.Port) != null ||
                Cameras.FindCameraItem(parameters.Address, parameters.Port) != null ||
                Cameras.FindInvalidItem(parameters.Address, parameters.Port) != null)
            {
                return false;
            }

            var passwordItem = passwordItemProvider(parameters);
            var discoveredItem = Cameras.FindDiscoveredItem(parameters.Address, parameters.Port);
            // A discovered item at the same address turns into the password item in place;
            // otherwise the password item is inserted as a new entry.
            if (!ReplaceAndUpdateItemInCameras(discoveredItem, passwordItem))
            {
                AddAndUpdateItem(passwordItem, parameters.IsManuallyAdded);
                Log.Info("Added password protected camera with address {0}:{1}", parameters.Address, parameters.Port);
            }

            return true;
        }

        private bool AppendCameraItem(CameraItemViewModelParameters parameters)
        {
            // Cameras that are already configured, matched by serial number and video source
            // index, are never offered again.
            var exists = cameraService.Cameras.Contains(
                c => c.SerialNumber == parameters.SerialNumber &&
                     c.VideoSourceIndex == parameters.VideoSourceIndex);

            if (exists)
            {
                return false;
            }

            // Also rejected when this camera is already listed, or when an invalid item sits at
            // its address and port.
            var existingInList = (Cameras.FindCamera(parameters.SerialNumber, parameters.VideoSourceIndex) != null) ||
                 (Cameras.FindInvalidItem(parameters.Address, parameters.Port) != null);
            if (existingInList)
            {
                return false;
            }

            var cameraItem = cameraItemProvider(parameters);
            // Selection is decided before insertion, so the limit check counts only cameras that
            // are already selected.
            SetCameraSelection(cameraItem);
            
            // The camera replaces the discovered item at its address first, then a password item
            // there, and is inserted as a new entry only when neither exists.
            var discoveredItem = Cameras.FindDiscoveredItem(parameters.Address, parameters.Port);
            if (ReplaceAndUpdateItemInCameras(discoveredItem, cameraItem))
            {
                return true;
            }

            var passwordItem = Cameras.FindPasswordItem(parameters.Address, parameters.Port);
            if (ReplaceAndUpdateItemInCameras(passwordItem, cameraItem))
            {
                return true;
            }

            AddAndUpdateCamera(cameraItem, parameters.IsManuallyAdded);
            return true;
        }

        /// <summary>
        /// Defines if the new camera item should be selected and the other cameras should be disabled to select
        /// </summary>
        private void SetCameraSelection(ICameraItemViewModel newCameraItem)
        {
            var isMaxLicensesReached = IsMaxNbrOfCamerasReached();
            // Auto-selected only while auto-select is on and the limit is not reached, and only if
            // the camera is internet-backed or not a multiple-view device. When the limit is
            // reached, the item is also read-only and all unselected cameras are locked.
            newCameraItem.IsSelected = isSelectingDiscoveredCameras && !isMaxLicensesReached &&
                (newCameraItem.InternetCameraInfo != null || !newCameraItem.IsMultipleViewDevice);
            newCameraItem.IsReadOnly = isMaxLicensesReached;

            // Once no discovered items remain, auto-select is turned on again for later arrivals.
            if (!Cameras.GetDiscoveredItems().Any())
            {
                isSelectingDiscoveredCameras = true;
            }

            if (isMaxLicensesReached)
            {
                SetUnselectedCamerasReadOnly(true);
            }
        }

        private bool AppendInvalidItem(InvalidItemViewModelParameters parameters)
        {
            // Returns false when a camera item or invalid item already uses this address and port.
            if (Cameras.FindCameraItem(parameters.Address, parameters.Port) != null ||
                Cameras.FindInvalidItem(parameters.Address, parameters.Port) != null)
            {
                return false;
            }

            var invalidItem = invalidItemProvider(parameters);

            // A password item at the same address is replaced directly with Replace, without the
            // add-camera item updates that ReplaceAndUpdateItemInCameras makes.
            var passwordItem = Cameras.FindPasswordItem(parameters.Address, parameters.Port);
            if (passwordItem != null)
            {
                Cameras.Replace(passwordItem, invalidItem);
                return true;
            }

            var discoveredItem = Cameras.FindDiscoveredItem(parameters.Address, parameters.Port);
            if (ReplaceAndUpdateItemInCameras(discoveredItem, invalidItem))
            {
                return true;
            }
            
            AddAndUpdateItem(invalidItem, parameters.IsManuallyAdded);
            Log.Info("Added invalid item with address {0}:{1} and status: {2}",
                     parameters.Address, 
                     parameters.Port,
                     parameters.Status);

            return true;
        }

        private void AddAndUpdateCamera(ICameraItemViewModel newCamera, bool isManuallyAdded)
        {
            // The collection chooses where the item goes, using the manually-added flag.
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
            // A null old item returns false, so callers can try the next kind of item or fall back
            // to inserting.
            if (oldItem == null)
            {
                return false;
            }

            Cameras.Replace(oldItem, newItem);
            // The add-camera item is given the whole list again after each replacement, and then
            // the new item itself.
            addCameraItem.ReplaceDiscoveredCameras(Cameras);
            addCameraItem.UpdateDiscoveredCamera(newItem);
            return true;
        }

        private bool IsMaxNbrOfCamerasReached()
        {
            // Counts selected items plus already configured cameras; for example, 3 configured and
            // 2 selected passes 5 to the limit service.
            var nbrOfSelectedCameras = SelectedCameras.Count() + cameraService.Cameras.Count();
            return cameraLimitService.CameraLimitReached(nbrOfSelectedCameras);
        }

        private void OnCameraCollectionChanged(object sender, EventArgs args)
        {
            // The filter is applied again so that newly inserted or replaced items follow the
            // current filter text.
            Cameras.FilterOn(FilterText);

            NotifyAllPropertiesChanged();
        }

        private void OnSelectedItemChanged(object sender, SelectionStateChangedEventArgs e)
        {
            var isMaxNbrOfCamerasReached = IsMaxNbrOfCamerasReached();

            // A selection that reaches the limit locks every unselected camera.
            if (e.Action == SelectionAction.Select)
            {
                if (isMaxNbrOfCamerasReached)
                {
                    SetUnselectedCamerasReadOnly(true);
                }
            }

            // A deselection that brings the count below the limit unlocks them again.
            if (e.Action == SelectionAction.Deselect && !isMaxNbrOfCamerasReached)
            {
                SetUnselectedCamerasReadOnly(false);
            }

            NotifyAllPropertiesChanged();
        }

        private void SetUnselectedCamerasReadOnly(bool value)
        {
            var unselectedCameras = Cameras
                .GetCameraItems()
                .Where(camera => !camera.IsSelected && camera.IsReadOnly != value);

            foreach (var camera in unselectedCameras)
            {
                camera.IsReadOnly = value;
            }
        }
    }
}
