/*
 * Backs the manual add-camera row. The user either types an address, with an optional ":port", or
 * checks cameras from other internet sites in a popup list that is filtered by the same text.
 * AddCameraCommand takes the checked cameras when any are checked and the typed address otherwise.
 * The typed-address path verifies credentials, reads camera info and hands the result to the
 * append delegates from the parameters. Each delegate returns true when it added an item; false
 * ends in AlreadyAvailable. Status drives the message text. The popup list is rebuilt from the
 * site store and the known discovered cameras, and changes to that list are applied through the
 * dispatcher on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using Telvonex.Vapix;
using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;
using CameraCompanion.Cameras.AddCameras.Private;
using CameraCompanion.Devices.Credentials;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Components.SetupWizard.AddCameras;
using CameraCompanion.Properties;
using CameraCompanion.Sites.InternetSites;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Acts as one entry in the camera item list but never becomes selected: it has no event
    /// subscribers, IsSelected is always false and InternetCameraInfo is null. Its state is
    /// SearchString, Status and the filtered remote-camera list.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling",
        Justification = "To be fixed"
    )]
    [SuppressMessage(
        "Microsoft.Design",
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "It is not vital to dispose CancellationTokenSource."
    )]
    internal class AddCameraItemViewModel : ViewModelBase, IAddCameraItemViewModel
    {
        /// <summary>
        /// Port used when the text has no port or the port part does not parse, and left out of
        /// status messages.
        /// </summary>
        private const int DefaultPort = 80;
        private const char PortSeparator = ':';
        private const string AddressPrefix = "http://";
        private const string Slash = "/";
        /// <summary>
        /// A popup measured shorter than this many units is treated as having nothing to show and
        /// is closed.
        /// </summary>
        private const double PopupHeightThreshold = 50d;

        private readonly IWpfKeyboard wpfKeyboard;
        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IParameterService parameterService;
        private readonly ICredentialsProposer credentialsProposer;
        private readonly IInternetSiteStore internetSiteStore;
        private readonly ICamerasFromOtherSitesService camerasFromOtherSitesService;
        private readonly IInternetSiteConnectionService internetSiteConnectionService;
        private readonly IDispatcherService dispatcherService;
        /// <summary>
        /// Each append delegate returns true when the item was added and false when an equivalent
        /// item already exists; false leads to Status AlreadyAvailable.
        /// </summary>
        private readonly Func<CameraItemViewModelParameters, bool> appendCameraItem;
        private readonly Func<PasswordItemViewModelParameters, bool> appendPasswordItem;
        private readonly Func<InvalidItemViewModelParameters, bool> appendInvalidItem;
        /// <summary>
        /// Receives cameras added from other sites, together with the connection info awaited for
        /// each one.
        /// </summary>
        private readonly Action<DeviceConnectionInfo, InternetCameraInfo> appendDiscoveredItem;
        /// <summary>
        /// Guards isUpdatingFilteredInternetCameras, so that a store event arriving while a rebuild
        /// is running returns at once instead of starting a second rebuild.
        /// </summary>
        private readonly object syncRoot = new object();
        private bool isUpdatingFilteredInternetCameras;

        /// <summary>
        /// Starts empty and is replaced as a whole by RefreshSuggestedCredentials. The credential
        /// verifier tries these entries when a camera is added by address.
        /// </summary>
        private IList<NetworkCredential> suggestedCredentials;
        /// <summary>
        /// Cameras already present in the main list, by item. The filter service uses them to keep
        /// those cameras out of the popup.
        /// </summary>
        private ICameraCollection discoveredCameras;
        /// <summary>
        /// Created anew for each typed-address add, so Cancel stops only the latest attempt.
        /// </summary>
        private CancellationTokenSource tokenSource;

        /// <summary>
        /// Empty accessors drop every handler, so this event is never raised for this row.
        /// </summary>
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
        {
            add { }
            remove { }
        }

        public RelayCommandAsync AddCameraCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand UpCommand { get; private set; }
        public ICommand CheckUncheckCommand { get; private set; }
        public ICommand ClearAddressCommand { get; private set; }
        public ICommand DownArrowCommand { get; private set; }

        public ConcurrentObservableCollection<IInternetCameraViewModel> FilteredInternetCameras
        {
            get { return Get<ConcurrentObservableCollection<IInternetCameraViewModel>>(); }
            private set { Set(value); }
        }

        /// <summary>
        /// With one checked camera the singular text is used; with 0 or 3 checked, the plural text
        /// is formatted with that count.
        /// </summary>
        public string CameraSelectionText
        {
            get
            {
                var numberOfCameras = NumberOfCheckedInternetCameras;
                return numberOfCameras == 1
                    ? Resources.AddCameraItem_SelectedPopup_Singular
                    : Resources.AddCameraItem_SelectedPopup_Plural.FormatUI(numberOfCameras);
            }
        }

        public string SearchString
        {
            get { return Get<string>(); }
            // Any change to the text clears an earlier error or progress message by resetting
            // Status to Ok. The popup then opens for any non-blank text and closes for blank text.
            set
            {
                if (value != SearchString)
                {
                    Status = CameraItemStatus.Ok;
                }

                Set(value);
                IsPopupOpen = !string.IsNullOrWhiteSpace(value);
            }
        }

        public IInternetCameraViewModel SelectedCamera
        {
            get { return Get<IInternetCameraViewModel>(); }
            set { Set(value); }
        }

        public bool IsPopupOpen
        {
            get { return Get<bool>(); } set { Set(value); }
        }

        public double PopupHeight
        {
            get { return this.Get<double>(); }
            set
            {
                // The height is stored before the check, so the view keeps the real value even
                // when the popup closes. For example, 30 closes the popup; 120 leaves it as it
                // was.
                this.Set(value);
                if (value < PopupHeightThreshold)
                {
                    this.IsPopupOpen = false;
                }
            }
        }

        public string ToolTip
        {
            // An empty list wins over the check count. Otherwise one checked camera gives the
            // singular text, two or more give the plural text, and none gives the plain text.
            get
            {
                var numberOfCheckedItems = NumberOfCheckedInternetCameras;

                if (!FilteredInternetCameras.Any())
                {
                    return Resources.AddCameraItemViewModel_ToolTip_WithoutInternetCameras;
                }

                if (numberOfCheckedItems == 1)
                {
                    return Resources.AddCameraItemViewModel_ToolTip_WithInternetCamerasSelected_Singular;
                }

                if (numberOfCheckedItems > 1)
                {
                    return Resources.AddCameraItemViewModel_ToolTip_WithInternetCamerasSelected_Plural;
                }

                return Resources.AddCameraItemViewModel_ToolTip_WithInternetCameras;
            }
        }

        public bool IsAnyCameraSelected
        {
            get
            {
                return FilteredInternetCameras.Any(camera => camera.IsChecked);
            }
        }

        public string StatusMessage
        {
            get
            {
                // Error and AlreadyAvailable messages show the address with the port only when it
                // is not 80. Any status not listed here throws.
                switch (Status)
                {
                    case CameraItemStatus.Ok:
                        return string.Empty;
                    case CameraItemStatus.Working:
                        return Resources.AddCamera_Connecting;
                    case CameraItemStatus.Error:
                        return Resources.AddCamera_UnableToConnect.FormatUI(AddressAndNonDefaultPort);
                    case CameraItemStatus.InvalidCredentials:
                        return string.Empty;
                    case CameraItemStatus.AlreadyAvailable:
                        return Resources.AddCamera_AlreadyListed.FormatUI(AddressAndNonDefaultPort);
                    case CameraItemStatus.Canceling:
                        return Resources.AddCamera_Canceling;
                    case CameraItemStatus.Canceled:
                        return Resources.AddCamera_CanceledAction;
                    default:
                        throw Asserter.FailException("Unknown camera item status {0}", Status);
                }
            }
        }

        public CameraItemStatus Status
        {
            get { return Get<CameraItemStatus>(); }
            // Every status change re-notifies all properties, so StatusMessage, ToolTip and the
            // command states are read again. Entering Working also removes keyboard focus from the
            // text box.
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
                if (Status == CameraItemStatus.Working)
                {
                    wpfKeyboard.ClearFocus();
                }
            }
        }

        public bool IsSelected
        {
            get { return false; }
            set { }
        }

        public string Address
        {
            get
            {
                RemoveAddressPrefix();
                RemoveSlashSuffix();

                return !string.IsNullOrWhiteSpace(SearchString)
                    ? SearchString.Split(PortSeparator)[0].Trim()
                    : string.Empty;
            }
        }

        public int Port
        {
            get
            {
                // The port is read from SearchString as it stands, so callers read Address first
                // to strip a trailing slash. "cam1:8080" gives 8080. "cam1" and "cam1:abc" give
                // 80, and so does any text with two or more colons, because it splits into more
                // than two parts.
                if (string.IsNullOrWhiteSpace(SearchString))
                {
                    return DefaultPort;
                }

                var searchStringParts = SearchString.Split(PortSeparator);
                int port;

                return (searchStringParts.Length == 2)
                    && !string.IsNullOrWhiteSpace(searchStringParts[1])
                    && int.TryParse(searchStringParts[1].Trim(), out port)
                        ? port
                        : DefaultPort;
            }
        }

        public InternetCameraInfo InternetCameraInfo
        {
            get { return null; }
        }

        public Visibility FilterVisibility
        {
            get { return Visibility.Visible; }
            set { Set(value); }
        }

        public string SerialNumber
        {
            get { return "AddCameraItem"; }
        }

        public string Title
        {
            get { return Resources.AddCamera_AddCameraManually; }
        }

        private IEnumerable<InternetSite> InternetSites
        {
            get
            {
                return internetSiteStore.GetSites();
            }
        }

        private string AddressAndNonDefaultPort
        {
            // For example, "cam1" with port 80 gives "cam1", and port 8080 gives "cam1:8080".
            get { return Port != DefaultPort ? Address + ":" + Port : Address; }
        }

        private int NumberOfCheckedInternetCameras
        {
            // Counts the checked cameras across the whole list, including cameras that the current
            // text hides from keyboard navigation.
            get { return FilteredInternetCameras.Count(c => c.IsChecked); }
        }

        public object[] GetFilterableObjects()
        {
            return new object[] { };
        }

        /// <summary>
        /// Returns false and keeps the list when one of the current suggestions already has this
        /// password. Otherwise the whole list is replaced with the proposer's new suggestions and
        /// true is returned.
        /// </summary>
        public bool RefreshSuggestedCredentials(string password)
        {
            if (suggestedCredentials.Any(s => s.Password == password))
            {
                return false;
            }

            suggestedCredentials = credentialsProposer.CreateSuggestedCredentials(password, true);
            return true;
        }

        /// <summary>
        /// Commands and collections are created before Status is first set, so the notifications
        /// raised by that setter read a list that already exists. suggestedCredentials also starts
        /// non-null for RefreshSuggestedCredentials.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1506:AvoidExcessiveClassCoupling",
            Justification = "Add from other site needs refactoring"
        )]
        public AddCameraItemViewModel(
            AddCameraItemViewModelParameters parameters,
            IWpfKeyboard wpfKeyboard,
            ICredentialsVerifier credentialsVerifier,
            IParameterService parameterService,
            ICredentialsProposer credentialsProposer,
            IInternetSiteStore internetSiteStore,
            ICamerasFromOtherSitesService camerasFromOtherSitesService,
            IInternetSiteConnectionService internetSiteConnectionService,
            IDispatcherService dispatcherService)
        {
            Parameter.RequiresNotNull(parameters);

            AddCameraCommand = new RelayCommandAsync(AddCamerasAsync, CanAddCamera);
            CancelCommand = new RelayCommand(Cancel);
            ClearAddressCommand = new RelayCommand(ClearAddress);
            suggestedCredentials = new List<NetworkCredential>();
            discoveredCameras = new CameraCollection();
            FilteredInternetCameras = new ConcurrentObservableCollection<IInternetCameraViewModel>();

            // Parameters
            appendCameraItem = parameters.AppendCameraItem;
            appendPasswordItem = parameters.AppendPasswordItem;
            appendInvalidItem = parameters.AppendInvalidItem;
            appendDiscoveredItem = parameters.AppendDiscoveredItem;

            // Dependency injection
            this.wpfKeyboard = wpfKeyboard;
            // Services are stored as passed.
            this.credentialsVerifier = credentialsVerifier;
            this.parameterService = parameterService;
            this.credentialsProposer = credentialsProposer;
            this.internetSiteStore = internetSiteStore;
            this.camerasFromOtherSitesService = camerasFromOtherSitesService;
            this.internetSiteConnectionService = internetSiteConnectionService;
            this.dispatcherService = dispatcherService;

            // Init
            Status = CameraItemStatus.Ok;
            // Up moves the selection only while the popup is open, and check/uncheck needs a
            // selected camera. That guard is what keeps CheckUnCheckItem from reading a null
            // SelectedCamera.
            UpCommand = new RelayCommand(SelectPreviousCamera, () => IsPopupOpen);
            CheckUncheckCommand = new RelayCommand(CheckUnCheckItem, () => SelectedCamera != null);
            DownArrowCommand = new RelayCommand(OnDownArrowKeyPressed);
        }

        /// <summary>
        /// Records the camera as discovered and takes it out of the popup list. When the camera has
        /// no InternetCameraInfo, every video source with that serial is removed; otherwise only
        /// the matching video source index is removed.
        /// </summary>
        public void UpdateDiscoveredCamera(IItemViewModel camera)
        {
            if (!discoveredCameras.Contains(camera))
            {
                discoveredCameras.Add(camera);
            }

            dispatcherService.DispatchOnUIThread(() =>
            {
                // The matches are copied with ToList before removal, because the collection cannot
                // be changed while it is being enumerated.
                foreach (var column in FilteredInternetCameras
                    .Where(c => camera.SerialNumber == c.Serial)
                    .Where(c => camera.InternetCameraInfo == null || camera.InternetCameraInfo.VideoSourceIndex == c.VideoSourceIndex)
                    .ToList())
                {
                    FilteredInternetCameras.Remove(column);
                }
            });
        }

        /// <summary>
        /// Only swaps the reference. The popup list is filtered against it at the next rebuild, on
        /// load or on a store change.
        /// </summary>
        public void ReplaceDiscoveredCameras(ICameraCollection cameras)
        {
            discoveredCameras = cameras;
        }

        public override void OnLoaded()
        {
            // Each time the view loads, the row is reset to an empty, Ok state and the popup list
            // is rebuilt before the store subscription starts. OnUnloaded removes that
            // subscription, so loads and unloads must come in pairs to avoid duplicate handlers.
            base.OnLoaded();

            Status = CameraItemStatus.Ok;
            SearchString = string.Empty;

            UpdateFilteredInternetCameras();
            internetSiteStore.IsCollectionChanged += OnInternetCameraStoreUpdated;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            internetSiteStore.IsCollectionChanged -= OnInternetCameraStoreUpdated;
        }

        private void RemoveAddressPrefix()
        {
            // Writes through the SearchString setter, so the change also updates Status and
            // IsPopupOpen.
            if (SearchString.StartsWith(AddressPrefix, StringComparison.OrdinalIgnoreCase))
            {
                SearchString = SearchString.Substring(AddressPrefix.Length);
            }
        }

        private void RemoveSlashSuffix()
        {
            // Removes only one trailing slash: "cam1//" becomes "cam1/".
            if (SearchString.EndsWith(Slash, StringComparison.OrdinalIgnoreCase))
            {
                SearchString = SearchString.Substring(0, SearchString.Length - Slash.Length);
            }
        }

        private void OnInternetCameraStoreUpdated(object sender, EventArgs e)
        {
            UpdateFilteredInternetCameras();
        }

        private void UpdateFilteredInternetCameras()
        {
            // Only one rebuild runs at a time. A call that overlaps a running rebuild returns
            // without doing anything, so it does not queue another pass.
            lock (syncRoot)
            {
                if (isUpdatingFilteredInternetCameras)
                {
                    return;
                }

                isUpdatingFilteredInternetCameras = true;
            }

            // Builds the new list from all stored sites, excluding discoveredCameras. The service
            // is also given NotifyAllPropertiesChanged as a callback.
            var newFilteredInternetCameras = camerasFromOtherSitesService.GenerateFilteredCameraList(
                InternetSites,
                discoveredCameras,
                NotifyAllPropertiesChanged);

            dispatcherService.DispatchOnUIThread(() =>
            {
                // Syncs by difference instead of replacing the list, so view models that stay keep
                // their checked state and selection. New cameras are inserted in order of SiteName
                // followed by Name.
                foreach (var camera in newFilteredInternetCameras)
                {
                    if (!FilteredInternetCameras.Contains(c => c.Equals(camera)))
                    {
                        FilteredInternetCameras.AddSorted(camera, c => c.SiteName + c.Name);
                    }
                }

                // Iterates over a copy because cameras that no longer appear in the new list are
                // removed from the live collection.
                foreach (var camera in FilteredInternetCameras.ToList())
                {
                    if (!newFilteredInternetCameras.Contains(c => c.Equals(camera)))
                    {
                        FilteredInternetCameras.Remove(camera);
                    }
                }
            });

            // Clears the guard flag once the update has been sent to the dispatcher.
            NotifyAllPropertiesChanged();
            lock (syncRoot)
            {
                isUpdatingFilteredInternetCameras = false;
            }
        }

        private void SelectNextCamera()
        {
            // Navigation only visits cameras whose name, site name or serial contains the trimmed
            // text, ignoring case; blank text matches every camera.
            var searchText = SearchString.Trim();
            var filteredCameras = FilteredInternetCameras
                .Where(c => IsMatchingText(c.Name, searchText)
                            || IsMatchingText(c.SiteName, searchText)
                            || IsMatchingText(c.Serial, searchText))
                .ToList();

            // With nothing selected, the first match is selected.
            if (SelectedCamera == null)
            {
                SelectedCamera = filteredCameras.FirstOrDefault();
                return;
            }

            // Moving past the last match clears the selection, and the next press starts again at
            // the first. With three matches and the third selected, index 2 is not less than 2, so
            // the selection becomes null. A selection that is no longer a match gives index -1,
            // which moves to the first match.
            var selectedCameraIndex = filteredCameras.IndexOf(SelectedCamera);
            SelectedCamera = selectedCameraIndex < (filteredCameras.Count - 1)
                ? filteredCameras[selectedCameraIndex + 1]
                : null;
        }

        private static bool IsMatchingText(string stringToSearch, string searchText)
        {
            // Both strings are upper-cased with the invariant culture, so the comparison does not
            // depend on the user's locale.
            return stringToSearch.ToUpper(CultureInfo.InvariantCulture).Contains(searchText.ToUpper(CultureInfo.InvariantCulture));
        }

        private void SelectPreviousCamera()
        {
            var searchText = SearchString.Trim();
            var filteredCameras = FilteredInternetCameras
                .Where(c => IsMatchingText(c.Name, searchText)
                            || IsMatchingText(c.SiteName, searchText)
                            || IsMatchingText(c.Serial, searchText))
                .ToList();

            // Mirrors SelectNextCamera: with nothing selected the last match is chosen, and moving
            // up from the first match or from a camera that is not a match clears the selection.
            if (SelectedCamera == null)
            {
                SelectedCamera = filteredCameras.LastOrDefault();
                return;
            }

            var selectedCameraIndex = filteredCameras.IndexOf(SelectedCamera);
            SelectedCamera = selectedCameraIndex > 0
                ? filteredCameras[selectedCameraIndex - 1]
                : null;
        }

        private void CheckUnCheckItem()
        {
            SelectedCamera.IsChecked = !SelectedCamera.IsChecked;
        }

        private void ClearAddress()
        {
            // Focus is cleared first, then Status is reset and the text emptied, which also closes
            // the popup.
            wpfKeyboard.ClearFocus();
            Status = CameraItemStatus.Ok;
            SearchString = string.Empty;
        }

        private void Cancel()
        {
            // While work is running, the token is cancelled and Canceling is shown. The
            // typed-address path later sets Canceled when it catches the
            // OperationCanceledException. tokenSource exists only after a typed-address add has
            // started.
            if (Status == CameraItemStatus.Working)
            {
                if (tokenSource != null)
                {
                    tokenSource.Cancel();
                }

                Status = CameraItemStatus.Canceling;
            }
            else if (Status != CameraItemStatus.Canceling)
            {
                // Outside of work, cancel resets messages such as Error or AlreadyAvailable to Ok,
                // but it does not override Canceling while that is still pending.
                Status = CameraItemStatus.Ok;
            }

            wpfKeyboard.ClearFocus();
        }

        private bool CanAddCamera()
        {
            // The command can run when text has been typed or any camera is checked, even if that
            // camera is currently hidden by the filter.
            return !string.IsNullOrWhiteSpace(SearchString) || IsAnyCameraSelected;
        }

        private async Task AddCameraFromOtherSiteAsync(IInternetCameraViewModel selectedCamera)
        {
            var camera = selectedCamera.Camera;
            // Asks for connections for this one camera and uses the first one. If there is none,
            // the camera is skipped without changing Status or raising an error.
            var connection = internetSiteConnectionService.GetConnections(new[] { camera }, CancellationToken.None).FirstOrDefault();
            if (connection == null)
            {
                return;
            }

            DeviceConnectionInfo info = await connection.DeviceConnectionInfoTask;

            // The external address and port are used when the camera has them; otherwise the
            // manually entered address and port are used.
            var internetCameraInfo = new InternetCameraInfo(
                camera.SerialNumber,
                selectedCamera.SiteName,
                camera.Name,
                camera.HostName,
                camera.ExternalAddress != null ? camera.ExternalAddress.ToString() : camera.ManualAddress,
                camera.ExternalPort != null ? camera.ExternalPort.Value : camera.ManualPort,
                camera.VideoSource,
                true);

            appendDiscoveredItem(info, internetCameraInfo);
        }

        private Task AddCamerasAsync()
        {
            // Checked cameras take priority over typed text. They are processed in reverse list
            // order.
            return IsAnyCameraSelected
                ? AddRemoteCamerasAsync(
                    FilteredInternetCameras
                        .Where(i => i.IsChecked)
                        .Reverse())
                : AddManualAddressCameraAsync();
        }

        private async Task AddRemoteCamerasAsync(IEnumerable<IInternetCameraViewModel> remoteCameras)
        {
            Status = CameraItemStatus.Working;
            IsPopupOpen = false;

            // Cameras are added one at a time, each connection being awaited before the next. No
            // token is created here, so Cancel only changes Status during this loop.
            foreach (var remoteCamera in remoteCameras) 
            {
                await AddCameraFromOtherSiteAsync(remoteCamera);
            }

            Status = CameraItemStatus.Ok;
        }

        private async Task AddManualAddressCameraAsync()
        {
            // Address is read before Port in each call, so the text has been normalized before the
            // port is parsed.
            Log.Info("Adding Camera {0}:{1}", Address, Port);

            // Validation always includes the port, even the default: "cam1" is checked as
            // "cam1:80".
            if (!AddressValidator.IsValid(Address + PortSeparator + Port))
            {
                Log.Info("Invalid address {0}:{1}", Address, Port);
                Status = CameraItemStatus.Error;
                return;
            }

            IsPopupOpen = false;
            Status = CameraItemStatus.Working;
            tokenSource = new CancellationTokenSource();

            try
            {
                await CreateCameraItemsAsync(tokenSource.Token);
            }
            catch (DigestNotSupportedException exception)
            {
                Log.Warn("Camera does not support Digest {0}:{1}, {2}", Address, Port, exception);
                Status = CameraItemStatus.Error;
                CreateInvalidItem(CameraItemStatus.NotSupported);
            }
            catch (InvalidCredentialsException exception)
            {
                Log.Warn("Invalid password on camera {0}:{1}, {2}", Address, Port, exception);
                Status = CameraItemStatus.InvalidCredentials;
                CreatePasswordItem(exception.SerialNumber);
            }
            catch (VapixException exception)
            {
                Log.Warn("Unable to add camera {0}:{1}, {2}", Address, Port, exception);
                Status = CameraItemStatus.Error;
            }
            catch (OperationCanceledException)
            {
                Status = CameraItemStatus.Canceled;
            }
        }

        private async Task CreateCameraItemsAsync(CancellationToken ct)
        {
            // Only the credential search can be cancelled. The camera info request below gets
            // CancellationToken.None, so a cancel that arrives during it has no effect.
            var credentials =
                await credentialsVerifier.GetCorrectCredentialsAsync(Address, Port, suggestedCredentials, ct);

            CameraInfo cameraInfo =
                await this.parameterService.GetCameraInfoAsync(this.Address, this.Port, credentials, CancellationToken.None);

            CreateCameraItem(cameraInfo, credentials);
        }

        private void CreateCameraItem(CameraInfo cameraInfo, NetworkCredential credentials)
        {
            // A camera that returns no info is recorded as an unsupported invalid item.
            if (cameraInfo == null)
            {
                CreateInvalidItem(CameraItemStatus.NotSupported);
                return;
            }

            Version firmwareVersion;
            // A firmware version that cannot be parsed passes this check. Only a version that
            // parses and is lower than the minimum is rejected.
            if (Version.TryParse(cameraInfo.FirmwareVersion, out firmwareVersion)
                && firmwareVersion < FirmwareVersion.MinimumSupportedVersion)
            {
                CreateInvalidItem(CameraItemStatus.InvalidFirmware, cameraInfo);
                return;
            }

            if (!cameraInfo.HasLocalStorage)
            {
                CreateInvalidItem(CameraItemStatus.NoLocalStorage, cameraInfo);
                return;
            }

            CreateCameraItems(cameraInfo, credentials);
        }

        private void CreateCameraItems(CameraInfo cameraInfo, NetworkCredential credentials)
        {
            var videoSourceCount = cameraInfo.VideoSourceCount;
            bool anyAdded = false;

            // Video sources are visited from last to first. A source is added when the device has
            // several sources and is not a multiple-view device, or when its view area is enabled.
            // With 4 sources and no multiple views, indices 3, 2, 1 and 0 are all added. With a
            // multiple-view device whose flags are true, false, true, only indices 2 and 0 are
            // added. A single-source device depends only on its first flag.
            for (var i = videoSourceCount - 1; i >= 0; i--)
            {
                var properVideoSource = videoSourceCount > 1 && !cameraInfo.IsMultipleViewDevice;
                var viewAreaEnabled = cameraInfo.ViewAreaEnabledParameters.ElementAt(i);

                if (properVideoSource || viewAreaEnabled)
                {
                    var parameters = new CameraItemViewModelParameters(
                        cameraInfo.Address,
                        cameraInfo.Port,
                        credentials,
                        videoSourceIndex: i,
                        videoSourceCount: cameraInfo.VideoSourceCount,
                        hasPirSupport: cameraInfo.HasPirSupport,
                        serialNumber: cameraInfo.SerialNumber,
                        firmwareVersion: cameraInfo.FirmwareVersion,
                        modelName: cameraInfo.ModelName,
                        isMultipleViewDevice: cameraInfo.IsMultipleViewDevice,
                        viewAreaName: cameraInfo.ViewAreaNames.ElementAtOrDefault(i), internetCameraInfo: null, localAddressInOriginalSite: string.Empty, isManuallyAdded: true);

                    // The non-short-circuit |= still calls the delegate for every remaining source
                    // after one has been added.
                    anyAdded |= this.appendCameraItem(parameters);
                }
            }

            // One new item is enough to clear the text and report Ok. AlreadyAvailable is reported
            // only when nothing was added.
            if (anyAdded)
            {
                SearchString = string.Empty;
                Status = CameraItemStatus.Ok;
                return;
            }

            Status = CameraItemStatus.AlreadyAvailable;
        }

        private void CreatePasswordItem(string serialNumber)
        {
            // Passes the camera and invalid-item delegates on, so the password item can append the
            // real camera or an invalid item after credentials are entered.
            var parameters = new PasswordItemViewModelParameters(Address, Port, serialNumber, appendCameraItem, appendInvalidItem, null, true);
            if (this.appendPasswordItem(parameters))
            {
                SearchString = string.Empty;
                Status = CameraItemStatus.Ok;
                return;
            }

            Status = CameraItemStatus.AlreadyAvailable;
        }

        private void CreateInvalidItem(CameraItemStatus status, CameraInfo cameraInfo = null)
        {
            // cameraInfo is null for unsupported and digest failures, and filled in for firmware
            // and storage rejections.
            var parameters = new InvalidItemViewModelParameters(Address, Port, cameraInfo, status, null, true);
            if (appendInvalidItem(parameters))
            {
                SearchString = string.Empty;
                Status = CameraItemStatus.Ok;
                return;
            }

            Status = CameraItemStatus.AlreadyAvailable;
        }

        private void OnDownArrowKeyPressed()
        {
            // The first press opens the popup, and only when the list has cameras. Later presses
            // while it is open move the selection down.
            if (IsPopupOpen)
            {
                SelectNextCamera();
                return;
            }

            IsPopupOpen = FilteredInternetCameras.Any();
        }
    }
}
