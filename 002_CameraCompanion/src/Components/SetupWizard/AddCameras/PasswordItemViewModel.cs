/*
 * An item whose status drives its message. It starts as InvalidCredentials, and each password
 * attempt goes through TryCredentialsAsync, whether typed by the user (ValidateCredentialsAsync)
 * or proposed by the site (RefreshSuggestedCredentialsAsync). That method sets Working, expands
 * the password into suggested credentials, verifies them and reads the camera's info. It then
 * hands the camera's items, or an invalid item, to the callbacks given in the parameters and
 * returns the resulting status for the caller to set. Only the typed attempt holds a token source
 * that Cancel can use.
 */
namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Cameras.AddCameras.Private;
    using CameraCompanion.Devices.Credentials;
    using Properties;

    /// <summary>
    /// An item in camera discovery for a camera that refused the passwords tried: the user types the camera's password,
    /// and when the camera accepts it, the item is replaced by the camera's items.
    /// </summary>
    public class PasswordItemViewModel : ViewModelBase, IPasswordItemViewModel
    {
        /// <summary>
        /// Port 80 is left out of the shown address: a camera "cam" on port 8080 shows as cam:8080,
        /// and on port 80 simply as cam.
        /// </summary>
        private const int DefaultPort = 80;
        private const char PortSeparator = ':';

        /// <summary>
        /// These callbacks come from the owner of the list. A false result means no item was added,
        /// and this class reports it as AlreadyAvailable.
        /// </summary>
        private readonly Func<CameraItemViewModelParameters, bool> appendCameraItem;
        private readonly Func<InvalidItemViewModelParameters, bool> appendInvalidItem;
        private readonly bool isManuallyAdded;
        private readonly ICredentialsVerifier credentialsVerifier;
        private readonly IParameterService parameterService;
        private readonly ICredentialsProposer credentialsProposer;
        /// <summary>
        /// Set only while a typed password is being checked; at any other time it is null and
        /// Cancel does nothing.
        /// </summary>
        private CancellationTokenSource validateCancellationTokenSource;

        public PasswordItemViewModel(
            PasswordItemViewModelParameters parameters,
            ICredentialsVerifier credentialsVerifier,
            IParameterService parameterService,
            ICredentialsProposer credentialsProposer)
        {
            Parameter.RequiresNotNull(parameters);

            this.Address = parameters.Address;
            this.Port = parameters.Port;
            this.SerialNumber = parameters.SerialNumber;
            this.InternetCameraInfo = parameters.InternetCameraInfo;
            this.appendCameraItem = parameters.AppendCameraItem;
            this.appendInvalidItem = parameters.AppendInvalidItem;
            this.isManuallyAdded = parameters.IsManuallyAdded;

            this.credentialsVerifier = credentialsVerifier;
            this.parameterService = parameterService;
            this.credentialsProposer = credentialsProposer;

            this.Status = CameraItemStatus.InvalidCredentials;
            this.ValidateCredentialsCommand = new RelayCommandAsync(this.ValidateCredentialsAsync, () => !string.IsNullOrEmpty(this.Password));
            this.CancelCommand = new RelayCommand(this.Cancel, () => this.Status == CameraItemStatus.Working);
        }

        /// <summary>
        /// Never raised, since a password item can not be selected.
        /// </summary>
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
        {
            add
            {
            }

            remove
            {
            }
        }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public string SerialNumber { get; private set; }

        public OtherSites.InternetCameraInfo InternetCameraInfo { get; private set; }

        public Visibility FilterVisibility
        {
            get { return this.Get<Visibility>(); }
            set { this.Set(value); }
        }

        public bool IsSelected
        {
            // Always false, and writes are ignored, matching the selection event that is never
            // raised.
            get { return false; }
            set { }
        }

        public string Password
        {
            get { return this.Get<string>(); }
            set { this.Set(value); }
        }

        public CameraItemStatus Status
        {
            get
            {
                return this.Get<CameraItemStatus>();
            }

            private set
            {
                this.Set(value);
                // Every status change refreshes all properties, because StatusMessage is derived
                // from the status.
                this.NotifyAllPropertiesChanged();
            }
        }

        public string StatusMessage
        {
            get
            {
                switch (this.Status)
                {
                    case CameraItemStatus.Working:
                        return Resources.AddCamera_Connecting;
                    case CameraItemStatus.InvalidCredentials:
                        // A refused password shows the message set by the last attempt, site or
                        // typed; before any attempt, the generic prompt is shown.
                        return this.WrongPasswordMessage ?? Resources.AddCamera_PasswordProtectedCamera;
                    case CameraItemStatus.Error:
                        return string.Format(Resources.AddCamera_UnableToConnect, this.AddressAndNonDefaultPort);
                    case CameraItemStatus.Canceling:
                        return Resources.AddCamera_Canceling;
                    case CameraItemStatus.Canceled:
                        return Resources.AddCamera_CanceledAction;
                    case CameraItemStatus.AlreadyAvailable:
                        return string.Format(Resources.AddCamera_AlreadyListed, this.AddressAndNonDefaultPort);
                    default:
                        return string.Empty;
                }
            }
        }

        public string AddressAndNonDefaultPort => this.Port != DefaultPort ? this.Address + PortSeparator + this.Port : this.Address;

        public RelayCommandAsync ValidateCredentialsCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        private string WrongPasswordMessage
        {
            get { return this.Get<string>(); }
            set { this.Set(value); }
        }

        /// <summary>
        /// Filtering matches on the address and the serial number.
        /// </summary>
        public object[] GetFilterableObjects()
        {
            return new object[] { this.Address, this.SerialNumber };
        }

        /// <summary>
        /// Tries the site's password on the camera; when the camera accepts it, the camera's items replace this item.
        /// </summary>
        public async Task RefreshSuggestedCredentialsAsync(string password)
        {
            // An empty site password is not tried, and the item stays as it is.
            if (string.IsNullOrEmpty(password))
            {
                return;
            }

            var status = await this.TryCredentialsAsync(password, CancellationToken.None);
            if (status == CameraItemStatus.InvalidCredentials)
            {
                // The message is set before the status, so the notification raised by the Status
                // setter already picks up the site-password text.
                this.WrongPasswordMessage = Resources.PasswordItemViewModel_WrongSitePassword;
            }

            this.Status = status;
        }

        private async Task ValidateCredentialsAsync()
        {
            Log.Info("ControlEvent - Validate password of camera {0}:{1}", this.Address, this.Port);
            // The message is set before the attempt, so a refusal of a typed password shows the
            // incorrect-password text instead of the site one.
            this.WrongPasswordMessage = Resources.AddCamera_IncorrectPassword;

            // The source exists only for this attempt. It is disposed when the attempt returns and
            // the field is then cleared, so a later Cancel finds nothing to cancel.
            using (this.validateCancellationTokenSource = new CancellationTokenSource())
            {
                this.Status = await this.TryCredentialsAsync(this.Password, this.validateCancellationTokenSource.Token);
            }

            this.validateCancellationTokenSource = null;
        }

        private void Cancel()
        {
            Log.Info("ControlEvent - Cancel password validation of camera {0}:{1}", this.Address, this.Port);
            if (this.validateCancellationTokenSource != null)
            {
                // Canceling shows until the services stop with an OperationCanceledException and
                // TryCredentialsAsync returns Canceled.
                this.Status = CameraItemStatus.Canceling;
                this.validateCancellationTokenSource.Cancel();
            }
        }

        private async Task<CameraItemStatus> TryCredentialsAsync(string password, CancellationToken ct)
        {
            // Working is set at the start of every attempt; the final status comes from the return
            // value, which the caller sets.
            this.Status = CameraItemStatus.Working;
            var suggestedCredentials = this.credentialsProposer.CreateSuggestedCredentials(password, false);

            try
            {
                // These steps run in order: reading the camera's info needs the credentials the
                // camera accepted.
                var credentials = await this.credentialsVerifier.GetCorrectCredentialsAsync(this.Address, this.Port, suggestedCredentials, ct);
                var cameraInfo = await this.parameterService.GetCameraInfoAsync(this.Address, this.Port, credentials, ct);
                return this.AddCameraItems(cameraInfo, credentials);
            }
            catch (OperationCanceledException)
            {
                Log.Info("Password validation of camera {0}:{1} canceled", this.Address, this.Port);
                return CameraItemStatus.Canceled;
            }
            catch (Telvonex.Vapix.InvalidCredentialsException ex)
            {
                Log.Info("Wrong password on camera {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                return CameraItemStatus.InvalidCredentials;
            }
            catch (Telvonex.Vapix.DigestNotSupportedException ex)
            {
                Log.Warn("Camera do not support Digest {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                // A camera without Digest support is listed as an invalid item with NotSupported
                // and no camera info.
                return this.AppendInvalidItem(CameraItemStatus.NotSupported, null);
            }
            catch (Telvonex.Vapix.VapixException ex)
            {
                Log.Warn("Unable to add camera {0}:{1}, {2}", this.Address, this.Port, ex.Message);
                return CameraItemStatus.Error;
            }
        }

        private CameraItemStatus AddCameraItems(CameraInfo cameraInfo, NetworkCredential credentials)
        {
            if (cameraInfo == null)
            {
                // When no camera info comes back, the camera gets a NotSupported invalid item.
                return this.AppendInvalidItem(CameraItemStatus.NotSupported, null);
            }

            Version cameraFirmware;
            // A firmware string that does not parse passes this check. Only a parsed version below
            // the minimum is refused; for example, 5.40 against a minimum of 6.50 gives
            // InvalidFirmware.
            if (Version.TryParse(cameraInfo.FirmwareVersion, out cameraFirmware) &&
                cameraFirmware < CameraCompanion.Cameras.FirmwareVersion.MinimumSupportedVersion)
            {
                return this.AppendInvalidItem(CameraItemStatus.InvalidFirmware, cameraInfo);
            }

            // This is checked after the firmware, so a camera that fails both checks shows the
            // firmware status.
            if (!cameraInfo.HasLocalStorage)
            {
                return this.AppendInvalidItem(CameraItemStatus.NoLocalStorage, cameraInfo);
            }

            var cameraItemCreated = false;
            // One item per video source. For an internet camera, only its own source index is
            // considered.
            for (var i = 0; i < cameraInfo.VideoSourceCount; i++)
            {
                if (this.InternetCameraInfo != null && this.InternetCameraInfo.VideoSourceIndex != i)
                {
                    continue;
                }

                // A source gets an item when the device has several sources but is not a
                // multiple-view device, or when that source's view area is enabled.
                // ElementAtOrDefault gives false for a missing entry, so a single-source camera
                // with an empty list gets no item.
                if ((cameraInfo.VideoSourceCount > 1 && !cameraInfo.IsMultipleViewDevice) ||
                    cameraInfo.ViewAreaEnabledParameters.ElementAtOrDefault(i))
                {
                    // The |= keeps the flag true once any callback has added an item.
                    cameraItemCreated |= this.appendCameraItem(new CameraItemViewModelParameters(
                        this.Address,
                        this.Port,
                        credentials,
                        i,
                        cameraInfo.VideoSourceCount,
                        cameraInfo.HasPirSupport,
                        cameraInfo.SerialNumber,
                        cameraInfo.FirmwareVersion,
                        cameraInfo.ModelName,
                        cameraInfo.IsMultipleViewDevice,
                        cameraInfo.ViewAreaNames.ElementAtOrDefault(i),
                        this.InternetCameraInfo,
                        string.Empty,
                        this.isManuallyAdded,
                        cameraInfo.IsAddedFromOtherSite));
                }
            }

            // Ok when at least one item was added. Otherwise, including when no source qualified,
            // the status is AlreadyAvailable.
            return cameraItemCreated ? CameraItemStatus.Ok : CameraItemStatus.AlreadyAvailable;
        }

        private CameraItemStatus AppendInvalidItem(CameraItemStatus status, CameraInfo cameraInfo)
        {
            var parameters = new InvalidItemViewModelParameters(this.Address, this.Port, cameraInfo, status, this.InternetCameraInfo, this.isManuallyAdded);
            // The given status is passed on when the invalid item was added, and AlreadyAvailable
            // is returned when it was not.
            return this.appendInvalidItem(parameters) ? status : CameraItemStatus.AlreadyAvailable;
        }
    }
}
