using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Web;
using CameraCompanion.Components.Configuration.Cameras.GeneralSettings;
using CameraCompanion.Properties;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Sites.InternetSites;
using Common.OS;
using CameraCompanion.RemoteAccess;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// View model for the general camera information-surface.
    /// </summary>
    public class GeneralInformationViewModel : ViewModelBase, IGeneralInformationViewModel
    {
        /// <summary>
        /// Shortens a GUID first label of a local address in DisplayAddress. For example,
        /// "{guid}.cam" is shown as "...cam".
        /// </summary>
        private const string TelvonexCamGuidAbbrevation = "..";
        /// <summary>
        /// Filled with the raw camera address and port. The port is always included, even when it
        /// equals DefaultPort.
        /// </summary>
        private const string CameraWebPageLink = "http://{0}:{1}/operator/basic.shtml";
        /// <summary>
        /// Local addresses on this port are shown without a ":port" suffix.
        /// </summary>
        private const int DefaultPort = 80;

        private readonly IShell shell;
        private readonly ICameraService cameraService;
        private readonly IViewService viewService;
        private readonly Func<GeneralCameraInformation, IGeneralSettingsDialogViewModel> generalSettingsDialogViewModelProvider;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;

        private string firmwareVersion;
        private bool isMultiplePortDevice;
        private ConfigurationStatus status;
        private Camera camera;

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralInformationViewModel"/> class.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="shell">The shell service.</param>
        /// <param name="cameraService">The camera service.</param>
        /// <param name="viewService">The view service.</param>
        /// <param name="generalDialogProvider">Provides new instances of <see cref="IGeneralSettingsDialogViewModel" />.</param>
        /// <param name="internetSiteSyncService">The internet site sync service.</param>
        /// <param name="remoteAccessInformationService">The offline access information service.</param>
        /// <exception cref="System.ArgumentNullException">Thrown on null <paramref name="camera"/></exception>
        public GeneralInformationViewModel(
            Camera camera, 
            IShell shell, 
            ICameraService cameraService, 
            IViewService viewService, 
            Func<GeneralCameraInformation, IGeneralSettingsDialogViewModel> generalDialogProvider,
            IInternetSiteSyncService internetSiteSyncService,
            IRemoteAccessInformationService remoteAccessInformationService)
        {
            // Only camera is checked here; the services are stored as given.
            Parameter.RequiresNotNull(camera);

            this.shell = shell;
            this.cameraService = cameraService;
            this.viewService = viewService;
            this.camera = camera;
            generalSettingsDialogViewModelProvider = generalDialogProvider;
            this.internetSiteSyncService = internetSiteSyncService;
            this.remoteAccessInformationService = remoteAccessInformationService;

            // Editing can execute only after Update has supplied a status other than NotStarted.
            EditCommand = new RelayCommand(EditGeneralInformation, () => ControlVisibility == Visibility.Visible);
            ChangeNameCommand = new RelayCommand(UpdateName);
            DisplayCameraPageCommand = new RelayCommand(DisplayCameraPage);

            // ModelName starts as empty text rather than null until Update supplies the model.
            CameraName = camera.Name;
            ModelName = string.Empty;
        }

        /// <summary>
        /// Gets the name of the camera.
        /// </summary>
        /// <value>
        /// The name of the camera.
        /// </value>
        public string CameraName
        {
            get
            {
                return Get<string>();
            }

            set
            {
                Set(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the address is a local address.
        /// </summary>
        /// <value>
        /// <c>true</c> if the address is a local address; otherwise, <c>false</c>.
        /// </value>
        public bool IsLocalAddress
        {
            get
            {
                // The remote access service decides this, so the value can change while the camera
                // object stays the same.
                return !remoteAccessInformationService.IsRemote(camera);
            }
        }

        /// <summary>
        /// Gets the address to show to the user. If the address is local, an abbreviated format will
        /// be shown if the camera address is matching <see cref="TelvonexCamGuidAbbrevation"/>.
        /// A remote address returns the remote access text and local addresses are followed by the port-number, unless they are at the default 
        /// port <see cref="DefaultPort"/>.
        /// </summary>
        /// <value>
        /// The address to show to the user.
        /// </value>
        public string DisplayAddress 
        { 
            get
            {
                // Remote cameras show a fixed resource text instead of any address or port.
                if (!IsLocalAddress)
                {
                    return Resources.RemoteAccessAddress;
                }

               string address = GetCameraAddress();

                if (camera.Port == DefaultPort)
                {
                    return address;
                }

                return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", address, camera.Port);
            }
        }

        /// <summary>
        /// Gets the name of the camera model.
        /// </summary>
        /// <value>
        /// The name of the model.
        /// </value>
        public string ModelName
        {
            get
            {
                return Get<string>();
            }
            
            private set
            {
                Set(value);
            }
        }

        /// <summary>
        /// Gets the camera video port.
        /// </summary>
        public int VideoPort
        {
            get
            {
                // VideoSourceIndex is zero-based and the port shown to users is one-based, so
                // index 0 is port 1.
                return camera.VideoSourceIndex + 1;
            }
        }

        /// <summary>
        /// Gets the camera video port text.
        /// </summary>
        public string VideoPortText
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, Resources.Configuration_VideoPort, camera.VideoSourceIndex + 1);
            }
        }

        /// <summary>
        /// Gets the video port visibility.
        /// </summary>
        public Visibility VideoPortVisibility
        {
            get
            {
                // isMultiplePortDevice is set only by a non-blocked Update, so the video port
                // stays hidden until then.
                return isMultiplePortDevice ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Get the visibility of the controls related to this view model.
        /// </summary>
        public Visibility ControlVisibility
        {
            get
            {
                // Controls stay collapsed while the status is NotStarted.
                return status != ConfigurationStatus.NotStarted ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the controls bound to this view model should be disabled.
        /// </summary>
        public bool IsControlEnabled
        {
            get
            {
                return status != ConfigurationStatus.Blocked;
            }
        }

        /// <summary>
        /// Gets the edit command.
        /// </summary>
        /// <value>The edit command.</value>
        public ICommand EditCommand { get; private set; }

        /// <summary>
        /// Gets the change name command.
        /// </summary>
        /// <value>The edit command.</value>
        public ICommand ChangeNameCommand { get; private set; }

        /// <summary>
        /// Gets the display camera page command.
        /// </summary>
        public ICommand DisplayCameraPageCommand { get; private set; }

        /// <summary>
        /// Update the view model with new information.
        /// </summary>
        /// <param name="cameraConfiguration">the camera configuration.</param>
        public void Update(CameraConfiguration cameraConfiguration)
        {
            Parameter.RequiresNotNull(cameraConfiguration);
            Log.Info("Updating with new configuration. Status: {0}", cameraConfiguration.Status);

            // The status is stored before the Blocked check, so ControlVisibility and
            // IsControlEnabled also reflect a blocked state.
            this.status = cameraConfiguration.Status;

            // A blocked configuration changes only the status. The camera, model, firmware and
            // name keep their previous values.
            if (status == ConfigurationStatus.Blocked)
            {
                NotifyAllPropertiesChanged();
                return;
            }

            camera = cameraConfiguration.Camera;
            isMultiplePortDevice = cameraConfiguration.IsMultiplePortDevice;
            firmwareVersion = cameraConfiguration.FirmwareVersion;
            ModelName = cameraConfiguration.ModelName;
            CameraName = cameraConfiguration.Camera.Name;
            // Raised after every field is assigned, so bindings read a consistent state. This
            // includes computed properties that have no setter of their own.
            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Updates the name of the camera.
        /// </summary>
        private void UpdateName()
        {
            Log.Info("ControlEvent - Change name");

            // The name sent is whatever CameraName currently holds. This runs both for
            // ChangeNameCommand and after the edit dialog.
            string name = CameraName;
            cameraService.ChangeName(camera.Id, name);
            // The site sync is not awaited. Web errors are logged inside it, and any other fault
            // goes to FailOnFaulted.
            SynchronizeCurrentSiteAsync().FailOnFaulted();
        }

        /// <summary>
        /// Updates the current site with any changes we have made with respect to the edited information.
        /// </summary>
        /// <returns>The task</returns>
        private async Task SynchronizeCurrentSiteAsync()
        {
            try
            {
                // It is ok to do this call if SolmeBex is not reachable.
                await internetSiteSyncService.SynchronizeCurrentSiteAsync(true, CancellationToken.None);
            }
            catch (TelvonexWebException e)
            {
                // Web errors are only logged, so a failed sync does not block the rename already
                // sent to the camera service.
                Log.Warn("Error occurred with the request to SolmeBex.{0}", e);
            }
        }

        /// <summary>
        /// Edits the general information.
        /// </summary>
        private void EditGeneralInformation()
        {
            // The dialog gets a snapshot. DisplayAddress and IsLocalAddress are computed now and
            // do not follow later changes.
            var dialogViewModel = generalSettingsDialogViewModelProvider(
                new GeneralCameraInformation(
                camera.Address,
                camera.Port,
                CameraName,
                ModelName,
                firmwareVersion,
                camera.SerialNumber,
                DisplayAddress,
                IsLocalAddress,
                isMultiplePortDevice,
                VideoPort));

            Log.Info("ControlEvent - Edit general information");
            bool? result = viewService.ShowDialog<GeneralSettingsDialog>(this, dialogViewModel);

            // A null result (dialog closed) and a false result both leave the name unchanged.
            if (result == true)
            {
                CameraName = dialogViewModel.Name;
                // CameraName must be set first because UpdateName reads the name from it.
                UpdateName();
            }
        }

        /// <summary>
        /// Used for storing if advanced warning has been displayed.
        /// </summary>
        private static bool showAdvancedWarning = true;

        /// <summary>
        /// Displays the camera's homepage.
        /// </summary>
        private void DisplayCameraPage()
        {
            Log.Info("ControlEvent - Display camera homepage");

            // The flag is static, so one confirmation skips the warning for every instance for the
            // rest of the process. It is separate from the dialog view model's flag. With no View,
            // the page opens without a warning.
            if (showAdvancedWarning && View != null)
            {
                var question = viewService.ShowMessageBox(
                    this,
                    Regex.Unescape(Resources.AdvancedWarning_Text),
                    Resources.AdvancedWarning_Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation);

                if (question != MessageBoxResult.Yes)
                {
                    return;
                }

                // Cleared only on Yes, so declining shows the warning again next time.
                showAdvancedWarning = false;
            }

            // Uses the raw address and port, not DisplayAddress. A Win32Exception from the shell
            // is only logged; other faults go to FailOnFaulted.
            shell.StartAsync(string.Format(CultureInfo.InvariantCulture, CameraWebPageLink, camera.Address, camera.Port), string.Empty, ProcessWindowStyle.Normal)
                          .Catch().Exception<Win32Exception>(e => Log.Warn("Failed to open home page: {0}", e)).FailOnFaulted();
        }

        /// <summary>
        /// Gets the camera address shortened to the Telvonex Guid Abbrevation format
        /// if the camera address is matching <see cref="TelvonexCamGuidAbbrevation"/>.
        /// </summary>
        /// <returns>The shortened camera address.</returns>
        private string GetCameraAddress()
        {
            // Split always returns at least one element, so address[0] exists. An address without
            // a dot is tested as a GUID as a whole.
            string[] address = camera.Address.Split('.');
            Guid guid;
            // Replace swaps every occurrence of the first label in the address, not only the
            // leading one.
            return !(Guid.TryParse(address[0], out guid)) ? camera.Address : camera.Address.Replace(address[0], TelvonexCamGuidAbbrevation);
        }
    }
}
