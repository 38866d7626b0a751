/*
 * View model for one discovered camera in the add-cameras wizard step. When loaded, it contacts
 * the device, finds working credentials, reads its parameters and passes the outcome to
 * caller-supplied append callbacks that create camera, password or invalid items. Control runs
 * from OnLoadedAsync through ConnectAsync to TryConnectAsync. That either contacts the camera
 * directly or, for devices added from another site, tries a remote log-in first and falls back to
 * the external address. Address and Port are overwritten along those paths, and the password and
 * oldPassword pair tells a cancelled connect whether to restart with a newly entered password.
 */
namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Telvonex.Core.Logging;
    using CameraCompanion.Cameras.AddCameras;
    using CameraInfo = CameraCompanion.Cameras.AddCameras.Private.CameraInfo;
    using ConnectionInfo = CameraCompanion.Devices.DeviceConnection.ConnectionInfo;

    /// <summary>
    /// One row per discovered address, whose Status drives the shown message; the items it creates
    /// are handed out through the append callbacks rather than kept here.
    /// </summary>
    public class DiscoveredItemViewModel : Telvonex.UI.Mvvm.ViewModelBase, IDiscoveredItemViewModel
    {
        /// <summary>
        /// Used only to decide whether the port is shown in messages, so a camera on port 80 is
        /// shown by address alone.
        /// </summary>
        private const int DefaultPort = 80;
        private const char PortSeparator = ':';
        private readonly CameraCompanion.Devices.Credentials.ICredentialsVerifier credentialsVerifier;
        private readonly CameraCompanion.Cameras.AddCameras.Private.IParameterService parameterService;
        private readonly ICredentialsProposer credentialsProposer;
        private readonly CameraCompanion.LogIn.Private.IDeviceLogInService deviceLogInService;
        /// <summary>
        /// Each append callback returns false when it does not take the item; every caller here
        /// turns false into CameraItemStatus.AlreadyAvailable.
        /// </summary>
        private readonly Func<CameraItemViewModelParameters, bool> appendCameraItem;
        private readonly Func<PasswordItemViewModelParameters, bool> appendPasswordItem;
        private readonly Func<InvalidItemViewModelParameters, bool> appendInvalidItem;
        private readonly IAdminUserNameSetting adminUserName;
        private readonly CameraCompanion.Devices.DeviceConnection.IConnectionInfoConverter connectionInfoConverter;
        private readonly IDeviceConnectionInfoFactory deviceConnectionInfoFactory;
        private readonly INetworkCredentialFactory networkCredentialFactory;
        /// <summary>
        /// Holds the password that was current before the last ResetPasswordAndCancelConnect; a
        /// difference from password is the signal to restart the connect with the new value.
        /// </summary>
        private string oldPassword;
        /// <summary>
        /// Current candidate password, fed into the suggested credentials, the remote log-in and
        /// the credential built for remote cameras.
        /// </summary>
        private string password;
        /// <summary>
        /// Replaced on every ConnectAsync call, so ResetPasswordAndCancelConnect cancels only the
        /// most recent attempt.
        /// </summary>
        private CancellationTokenSource connectCancellationTokenSource;
        /// <summary>
        /// Set for the duration of ConnectAsync so OnLoadedAsync does not start a second connect on
        /// top of a running one.
        /// </summary>
        private bool isConnecting;

        public DiscoveredItemViewModel(
            DiscoveredItemViewModelParameters parameters,
            CameraCompanion.Devices.Credentials.ICredentialsVerifier credentialsVerifier,
            CameraCompanion.Cameras.AddCameras.Private.IParameterService parameterService,
            ICredentialsProposer credentialsProposer,
            CameraCompanion.LogIn.Private.IDeviceLogInService deviceLogInService,
            IAdminUserNameSetting adminUserName,
            CameraCompanion.Devices.DeviceConnection.IConnectionInfoConverter connectionInfoConverter,
            IDeviceConnectionInfoFactory deviceConnectionInfoFactory,
            INetworkCredentialFactory networkCredentialFactory)
        {
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(parameters);

            this.appendCameraItem = parameters.AppendCameraItem;
            this.appendPasswordItem = parameters.AppendPasswordItem;
            this.appendInvalidItem = parameters.AppendInvalidItem;
            this.password = parameters.Password;

            this.Address = parameters.Address;
            this.Port = parameters.Port;
            this.SerialNumber = parameters.SerialNumber;
            this.InternetCameraInfo = parameters.InternetCameraInfo;
            this.IsAddedFromOtherSite = parameters.IsAddedFromOtherSite;

            this.credentialsVerifier = credentialsVerifier;
            this.parameterService = parameterService;
            this.credentialsProposer = credentialsProposer;
            this.deviceLogInService = deviceLogInService;
            this.adminUserName = adminUserName;
            this.connectionInfoConverter = connectionInfoConverter;
            this.deviceConnectionInfoFactory = deviceConnectionInfoFactory;
            this.networkCredentialFactory = networkCredentialFactory;

            // Starting at Ok keeps StatusMessage empty until TryConnectAsync switches to Working.
            this.Status = CameraItemStatus.Ok;
        }

        /// <summary>
        /// Both accessors discard the handler and there is no backing delegate, so subscribers are
        /// never called; IsSelected is likewise fixed.
        /// </summary>
        public event EventHandler<Telvonex.UI.Mvvm.SelectedStateChangedEventArgs> IsSelectedChanged
        {
            add
            {
            }

            remove
            {
            }
        }

        /// <summary>
        /// When non-null, the item stands for one video source of an internet camera:
        /// HandleParameterAttempt creates a single item for its VideoSourceIndex, and
        /// AddExternalItemAsync reads the external address from it.
        /// </summary>
        public SetupWizard.AddCameras.OtherSites.InternetCameraInfo InternetCameraInfo { get; private set; }

        public bool IsAddedFromOtherSite { get; private set; }

        /// <summary>
        /// Privately writable because AddExternalItemAsync and AddCameraItemsAsync replace the
        /// endpoint, after which messages and created items use the new address and port.
        /// </summary>
        public string Address { get; private set; }

        public int Port { get; private set; }

        public Visibility FilterVisibility
        {
            get
            {
                return this.Get<Visibility>();
            }

            set
            {
                this.Set(value);
            }
        }

        public string SerialNumber { get; private set; }

        /// <summary>
        /// Computed from Status on every read; it refreshes in the view because the Status setter
        /// raises change notification for all properties.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                switch (this.Status)
                {
                    case CameraItemStatus.Ok:
                        return string.Empty;
                    case CameraItemStatus.Working:
                        return Properties.Resources.AddCamera_Connecting;
                    case CameraItemStatus.Error:
                        return string.Format(
                            CultureInfo.CurrentCulture, 
                            Properties.Resources.AddCamera_UnableToConnect,
                            this.AddressAndNonDefaultPort);
                    case CameraItemStatus.InvalidCredentials:
                        return string.Empty; // we do not have to show this as password dialog will appear
                    case CameraItemStatus.AlreadyAvailable:
                        return string.Format(
                            CultureInfo.CurrentCulture, 
                            Properties.Resources.AddCamera_AlreadyListed,
                            this.AddressAndNonDefaultPort);
                    case CameraItemStatus.Canceling:
                        return Properties.Resources.AddCamera_Canceling;
                    case CameraItemStatus.Canceled:
                        return Properties.Resources.AddCamera_CanceledAction;
                    // Any other value, such as NotSupported, InvalidFirmware or NoLocalStorage, is
                    // logged and shown as an empty message.
                    default:
                        Log.Error("Unknown camera item status: {0}", this.Status);
                        return string.Empty;
                }
            }
        }

        public CameraItemStatus Status
        {
            get
            {
                return this.Get<CameraItemStatus>();
            }

            set
            {
                this.Set(value);
                // Needed because StatusMessage has no setter of its own and only updates through
                // this blanket notification.
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Always false and the setter ignores its value, so this row never counts as selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return false;
            }

            set
            {
            }
        }

        /// <summary>
        /// For example, Address "host" with Port 8080 gives "host:8080", while Port 80 gives just
        /// "host".
        /// </summary>
        private string AddressAndNonDefaultPort => this.Port != DefaultPort ? this.Address + PortSeparator + this.Port : this.Address;

        /// <summary>
        /// The status returned by ConnectAsync is assigned again here, although ConnectAsync has
        /// already set it.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            if (!this.isConnecting)
            {
                this.Status = await this.ConnectAsync();
            }
        }

        /// <summary>
        /// Filtering matches on the address alone, not on the serial number.
        /// </summary>
        public object[] GetFilterableObjects()
        {
            return new object[] { this.Address };
        }

        /// <summary>
        /// Direct path: builds suggested credentials from the current password, lets the verifier
        /// pick credentials that work, reads the camera info with them and judges it in
        /// HandleParameterAttempt. Known VAPIX failures become statuses; OperationCanceledException
        /// is not caught here and reaches ConnectAsync or AddRemoteAccessItemAsync.
        /// </summary>
        public async Task<CameraItemStatus> ContactCameraAsync(CancellationToken ct)
        {
            Log.Info("Adding Camera with address: {0}, serial: {1}", this.Address, this.SerialNumber);
            var suggestedCredentials = this.credentialsProposer.CreateSuggestedCredentials(this.password, true);

            try
            {
                var networkCredential = await this.credentialsVerifier.GetCorrectCredentialsAsync(
                                                this.Address,
                                                this.Port,
                                                suggestedCredentials,
                                                ct);

                var credential = networkCredential;
                var cameraInfo = await this.parameterService.GetCameraInfoAsync(this.Address, this.Port, credential, ct);

                return this.HandleParameterAttempt(cameraInfo, credential);
            }
            catch (Telvonex.Vapix.DigestNotSupportedException ex)
            {
                Log.Warn("Camera do not support Digest {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                return this.CreateInvalidItem(CameraItemStatus.NotSupported);
            }
            catch (Telvonex.Vapix.InvalidCredentialsException ex)
            {
                Log.Warn("Invalid password on camera {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                // The password item receives the address, the camera and invalid append callbacks
                // and the serial number carried by the exception.
                var status = this.CreatePasswordItem(ex.SerialNumber);

                // If password window is created, we want the add camera summary window to display a proper status, not password
                return status == CameraItemStatus.Working
                            ? CameraItemStatus.InvalidCredentials
                            : status;
            }
            catch (Telvonex.Vapix.VapixException ex)
            {
                // Any other VAPIX failure ends as Error, which shows the unable-to-connect message
                // with the address.
                Log.Warn("Unable to add camera {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                return CameraItemStatus.Error;
            }
        }

        /// <summary>
        /// Creates a fresh token source and runs TryConnectAsync with it. If that is cancelled and
        /// ResetPasswordAndCancelConnect has since supplied a different password, it calls itself
        /// again with a new token; otherwise the item ends as Canceled. The final Status is also
        /// returned.
        /// </summary>
        public async Task<CameraItemStatus> ConnectAsync()
        {
            this.connectCancellationTokenSource = new CancellationTokenSource();
            var ct = this.connectCancellationTokenSource.Token;
            this.isConnecting = true;

            try
            {
                this.Status = await this.TryConnectAsync(ct);
            }
            catch (OperationCanceledException)
            {
                // Cleared before the possible restart; the nested ConnectAsync sets it again.
                this.isConnecting = false;
                if (this.password != this.oldPassword)
                {
                    return await this.ConnectAsync();
                }

                this.Status = CameraItemStatus.Canceled;
            }

            this.isConnecting = false;

            return this.Status;
        }

        /// <summary>
        /// Expects ConnectAsync to have run at least once, since it cancels the source created
        /// there. Example: with password "a", calling this with "b" leaves oldPassword "a" and
        /// password "b", so the cancellation handlers see a difference and restart.
        /// </summary>
        public void ResetPasswordAndCancelConnect(string newPassword)
        {
            this.connectCancellationTokenSource.Cancel();
            this.oldPassword = this.password;
            this.password = newPassword;
        }

        /// <summary>
        /// Checks run in order: a null info gives NotSupported, a firmware older than the minimum
        /// gives InvalidFirmware, and a camera without local storage gives NoLocalStorage. Only
        /// then are camera items added. A firmware string that Version.TryParse rejects skips the
        /// version check.
        /// </summary>
        private CameraItemStatus HandleParameterAttempt(CameraInfo cameraInfo, NetworkCredential credentials)
        {
            if (cameraInfo == null)
            {
                return this.CreateInvalidItem(CameraItemStatus.NotSupported);
            }

            Version cameraFirmware;
            var versionParsed = Version.TryParse(cameraInfo.FirmwareVersion, out cameraFirmware);
            if (versionParsed && cameraFirmware < CameraCompanion.Cameras.FirmwareVersion.MinimumSupportedVersion)
            {
                return this.CreateInvalidItem(CameraItemStatus.InvalidFirmware, cameraInfo);
            }

            if (!cameraInfo.HasLocalStorage)
            {
                return this.CreateInvalidItem(CameraItemStatus.NoLocalStorage, cameraInfo);
            }

            if (this.InternetCameraInfo == null)
            {
                // Direct cameras have no original-site address, so an empty string is stored with
                // their items.
                return this.AddCameraItems(cameraInfo, credentials, string.Empty);
            }

            return this.AddInternetCameraItem(cameraInfo, credentials, string.Empty);
        }

        /// <summary>
        /// Creates at most one item, for the video source named in InternetCameraInfo. The item is
        /// created when the device has several sources and is not a multiple-view device, or when
        /// the view area at that index is enabled. ElementAtOrDefault yields false for an index
        /// past the end, which leads to AlreadyAvailable.
        /// </summary>
        private CameraItemStatus AddInternetCameraItem(CameraInfo cameraInfo, NetworkCredential credentials, string localAddressInOriginalSite)
        {
            Log.Debug(
                "Adding internet camera item. SerialNumber: {0}, Address: {1}, Address for saving in site settings: {2}",
                cameraInfo.SerialNumber,
                cameraInfo.Address,
                localAddressInOriginalSite);

            var cameraItemCreated = false;
            if ((cameraInfo.VideoSourceCount > 1 && !cameraInfo.IsMultipleViewDevice) ||
                cameraInfo.ViewAreaEnabledParameters.ElementAtOrDefault(this.InternetCameraInfo.VideoSourceIndex))
            {
                cameraItemCreated = this.CreateCameraItem(
                                                credentials,
                                                this.InternetCameraInfo.VideoSourceIndex,
                                                cameraInfo.VideoSourceCount,
                                                cameraInfo.HasPirSupport,
                                                cameraInfo.SerialNumber,
                                                cameraInfo.FirmwareVersion,
                                                cameraInfo.ModelName,
                                                cameraInfo.IsMultipleViewDevice,
                                                cameraInfo.ViewAreaNames.ElementAtOrDefault(this.InternetCameraInfo.VideoSourceIndex),
                                                localAddressInOriginalSite,
                                                isAddedFromOtherSite: true);
            }

            // Reached both when no item qualified and when the append callback refused it.
            if (!cameraItemCreated)
            {
                return CameraItemStatus.AlreadyAvailable;
            }

            return CameraItemStatus.Ok;
        }

        /// <summary>
        /// Runs after a successful remote log-in. It builds a credential from the admin user name
        /// setting and the current password, converts the connection to its remote form and reads
        /// the camera info through it. It keeps the old local address as localAddressInOriginalSite
        /// and then switches Address and Port to the remote endpoint, so the created items, marked
        /// as manually added, point there.
        /// </summary>
        private async Task<CameraItemStatus> AddCameraItemsAsync(CameraCompanion.Devices.DeviceConnection.DeviceConnectionInfo deviceConnectionInfo, CancellationToken ct)
        {
            var networkCredential = this.networkCredentialFactory.CreateNetworkCredential(this.adminUserName.Value, this.password);

            var remoteDeviceConnectionInfo = this.connectionInfoConverter.ConvertToRemote(deviceConnectionInfo);
            var cameraInfo = await this.CreateCameraInfoAsync(remoteDeviceConnectionInfo, networkCredential, ct);
            // Captured before the overwrite below; afterwards Address holds the remote address.
            var localAddressInOriginalSite = this.Address;
            this.Address = remoteDeviceConnectionInfo.Address;
            this.Port = remoteDeviceConnectionInfo.Port;

            return this.AddCameraItems(cameraInfo, networkCredential, localAddressInOriginalSite, isManuallyAdded: true);
        }

        /// <summary>
        /// With InternetCameraInfo set, which only happens on the remote path because
        /// HandleParameterAttempt routes that case elsewhere, one item is created for its index.
        /// Otherwise every video source is tried. Example: a four-source device that is not a
        /// multiple-view device gets items 0 to 3, while a multiple-view device with enabled flags
        /// true, false, true, false gets items 0 and 2.
        /// </summary>
        private CameraItemStatus AddCameraItems(CameraInfo cameraInfo, NetworkCredential credentials, string localAddressInOriginalSite, bool isManuallyAdded = false)
        {
            Log.Debug(
                "Adding camera item. SerialNumber: {0}, Address: {1}, Address for saving in site settings: {2}",
                cameraInfo.SerialNumber,
                cameraInfo.Address,
                localAddressInOriginalSite);

            var videoSourceCount = cameraInfo.VideoSourceCount;

            var cameraItemCreated = false;
            if (this.InternetCameraInfo != null)
            {
                cameraItemCreated = this.CreateOneViewCameraItem(cameraInfo, credentials, localAddressInOriginalSite, isManuallyAdded, this.InternetCameraInfo.VideoSourceIndex, videoSourceCount);
            }
            else
            {
                for (int i = 0; i < videoSourceCount; i++)
                {
                    // ElementAt requires an enabled flag for every index whenever the first test
                    // is false, that is, for single-source or multiple-view devices.
                    if ((cameraInfo.VideoSourceCount > 1 && !cameraInfo.IsMultipleViewDevice) ||
                        cameraInfo.ViewAreaEnabledParameters.ElementAt(i))
                    {
                        // OR-ing the results makes the status Ok as soon as any one view was
                        // appended.
                        cameraItemCreated |= this.CreateOneViewCameraItem(cameraInfo, credentials, localAddressInOriginalSite, isManuallyAdded, i, videoSourceCount);
                    }
                }
            }

            if (!cameraItemCreated)
            {
                return CameraItemStatus.AlreadyAvailable;
            }

            return CameraItemStatus.Ok;
        }

        /// <summary>
        /// Unlike AddInternetCameraItem, this takes the added-from-other-site flag from cameraInfo
        /// itself, which is true for info built by CreateCameraInfoAsync.
        /// </summary>
        private bool CreateOneViewCameraItem(
            CameraInfo cameraInfo, 
            NetworkCredential credentials, 
            string localAddressInOriginalSite, 
            bool isManuallyAdded, 
            int videoSourceIndex, 
            int numberOfVideoSources)
        {
            return this.CreateCameraItem(
                credentials,
                videoSourceIndex,
                numberOfVideoSources,
                cameraInfo.HasPirSupport,
                cameraInfo.SerialNumber,
                cameraInfo.FirmwareVersion,
                cameraInfo.ModelName,
                cameraInfo.IsMultipleViewDevice,
                cameraInfo.ViewAreaNames.ElementAtOrDefault(videoSourceIndex),
                localAddressInOriginalSite,
                isManuallyAdded,
                cameraInfo.IsAddedFromOtherSite);
        }

        /// <summary>
        /// Packs the current Address, Port and InternetCameraInfo with the given details and
        /// returns whether the append callback took the item.
        /// </summary>
        private bool CreateCameraItem(
                        NetworkCredential credentials,
                        int videoSourceIndex,
                        int videoSourceCount,
                        bool hasPirSupport,
                        string serialNumber,
                        string firmwareVersion,
                        string modelName,
                        bool isMultipleViewDevice,
                        string viewAreaName,
                        string localAddressInOriginalSite,
                        bool isManuallyAdded = false,
                        bool isAddedFromOtherSite = false)
        {
            var parameters = new CameraItemViewModelParameters(
                this.Address,
                this.Port,
                credentials,
                videoSourceIndex,
                videoSourceCount,
                hasPirSupport,
                serialNumber,
                firmwareVersion,
                modelName,
                isMultipleViewDevice,
                viewAreaName,
                this.InternetCameraInfo,
                localAddressInOriginalSite,
                isManuallyAdded,
                isAddedFromOtherSite);

            return this.appendCameraItem(parameters);
        }

        /// <summary>
        /// Returns the row's current Status when the item is appended, which is Working during a
        /// connect because TryConnectAsync sets it first; a refusal gives AlreadyAvailable.
        /// </summary>
        private CameraItemStatus CreatePasswordItem(string serialNumber)
        {
            var parameters = new PasswordItemViewModelParameters(
                this.Address,
                this.Port,
                serialNumber,
                this.appendCameraItem,
                this.appendInvalidItem,
                this.InternetCameraInfo,
                false);

            if (!this.appendPasswordItem(parameters))
            {
                return CameraItemStatus.AlreadyAvailable;
            }

            return this.Status;
        }

        /// <summary>
        /// The given status goes to the new invalid item; this row's own result follows the same
        /// rule as CreatePasswordItem.
        /// </summary>
        private CameraItemStatus CreateInvalidItem(CameraItemStatus status, CameraInfo cameraInfo = null)
        {
            var parameters = new InvalidItemViewModelParameters(this.Address, this.Port, cameraInfo, status, this.InternetCameraInfo, false);
            if (!this.appendInvalidItem(parameters))
            {
                return CameraItemStatus.AlreadyAvailable;
            }

            return this.Status;
        }

        /// <summary>
        /// Fallback for cameras from another site. Without InternetCameraInfo or an external
        /// address it returns Error; otherwise it moves Address and Port to the external endpoint
        /// and reuses the direct path.
        /// </summary>
        private async Task<CameraItemStatus> AddExternalItemAsync(CancellationToken ct)
        {
            if (this.InternetCameraInfo == null || this.InternetCameraInfo.ExternalAddress == null)
            {
                return CameraItemStatus.Error;
            }

            this.Address = this.InternetCameraInfo.ExternalAddress;
            this.Port = this.InternetCameraInfo.ExternalPort;
            Log.Debug("Try contact camera with external address. External address: {0}, serial number: {1}", this.Address, this.SerialNumber);

            var cameraItemStatus = await this.ContactCameraAsync(ct);
            return cameraItemStatus;
        }

        /// <summary>
        /// Logs in remotely by serial number and address. A successful log-in leads to item
        /// creation. AlreadyLoggedIn leads to a password item, and any other result becomes Error,
        /// which makes TryConnectAsync try the external address.
        /// </summary>
        private async Task<CameraItemStatus>AddRemoteAccessItemAsync(CancellationToken ct)
        {
            Log.Debug("Try contact camera with remote access. Serial number: {0}", this.SerialNumber);
            try
            {
                var deviceConnectionInfo = this.deviceConnectionInfoFactory.CreateDeviceConnectionInfo(
                    this.SerialNumber,
                    this.Address, 
                    this.Port);

                var logInResult = await this.deviceLogInService.TryRemoteLogInAsync(deviceConnectionInfo, this.password, ct);
                if (logInResult.LogInResult == CameraCompanion.LogIn.LogInResultForDevice.InvalidCredentials &&
                    this.password != this.oldPassword)
                {
                    // Recording the password as tried means that a second InvalidCredentials with
                    // the same password falls through to Error instead of restarting again.
                    this.oldPassword = this.password;
                    var connectResult = await this.ConnectAsync();
                    return connectResult;
                }

                if (logInResult.LogInResult == CameraCompanion.LogIn.LogInResultForDevice.AlreadyLoggedIn)
                {
                    return this.CreatePasswordItem(this.SerialNumber);
                }

                if (logInResult.LogInResult != CameraCompanion.LogIn.LogInResultForDevice.Ok)
                {
                    return CameraItemStatus.Error;
                }

                var createCameraItemResult = await this.AddCameraItemsAsync(deviceConnectionInfo, ct);
                return createCameraItemResult;
            }
            catch (CameraCompanion.LogIn.WrongDeviceException ex)
            {
                Log.Warn("Error when adding remote access item: {0}", ex);
                return CameraItemStatus.Error;
            }
            catch (CameraCompanion.LogIn.UnknownDeviceException ex)
            {
                // An unknown device is still offered a password item rather than failing.
                Log.Info("Error when adding remote access item: {0}", ex);
                var unknownDeviceItems = this.CreatePasswordItem(this.SerialNumber);
                return unknownDeviceItems;
            }
            catch (OperationCanceledException)
            {
                // Cancellation caused by a new password restarts the whole connect; any other
                // cancellation is reported as Error.
                if (this.password != this.oldPassword)
                {
                    var connectionResult = await this.ConnectAsync();
                    return connectionResult;
                }

                return CameraItemStatus.Error;
            }
        }

        /// <summary>
        /// Status is set to Working first so the view shows the connecting message and the item
        /// creators return Working. Cameras not added from another site go straight to
        /// ContactCameraAsync. Others try remote access first and use the external address only
        /// when that ends as Error.
        /// </summary>
        private async Task<CameraItemStatus> TryConnectAsync(CancellationToken ct)
        {
            this.Status = CameraItemStatus.Working;

            if (!this.IsAddedFromOtherSite)
            {
                var cameraItemStatus = await this.ContactCameraAsync(ct);
                return cameraItemStatus;
            }

            var status = await this.AddRemoteAccessItemAsync(ct);
            if (status == CameraItemStatus.Error)
            {
                var externalAddressStatus = await this.AddExternalItemAsync(ct);
                return externalAddressStatus;
            }

            return status;
        }

        /// <summary>
        /// Reads the info over the remote endpoint and rewraps it with a second constructor
        /// argument of true; CreateOneViewCameraItem later passes cameraInfo.IsAddedFromOtherSite
        /// on to each item.
        /// </summary>
        private async Task<CameraInfo> CreateCameraInfoAsync(ConnectionInfo remoteDeviceConnectionInfo, NetworkCredential credential, CancellationToken ct)
        {
            var cameraInfo = await this.parameterService.GetCameraInfoAsync(remoteDeviceConnectionInfo.Address, remoteDeviceConnectionInfo.Port, credential, ct);
            var cameraInfoIsAddedFromOtherSite = new CameraInfo(cameraInfo, true);

            return cameraInfoIsAddedFromOtherSite;
        }
    }
}
