/*
 * Backs the camera's general information panel. Update receives configurations, stores the camera,
 * model, firmware and port-count details, and raises change notifications for every property. The
 * edit command packs the current state into a GeneralCameraInformation, shows the settings dialog,
 * and on confirmation renames the camera through the camera service. It then starts an internet
 * site synchronisation without awaiting it. The camera page command opens the camera's web page in
 * the shell after an optional one-time warning.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings.Private
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reactive.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using Telvonex.Web;
    using CameraCompanion.Cameras;
    using global::Common.OS;
    using ConfigurationTasks;
    using RemoteAccess;
    using Sites.InternetSites;
    using Properties;

    internal class GeneralInformationViewModel : ViewModelBase, IGeneralInformationViewModel
    {
        /// <summary>
        /// GetCameraAddress uses this to replace a leading GUID label in the address.
        /// </summary>
        private const string TelvonexCamGuidAbbrevation = "..";
        /// <summary>
        /// Filled in as {0} = camera address, {1} = camera port; DisplayAddress is not used here.
        /// </summary>
        private const string CameraWebPageLink = "http://{0}:{1}/operator/basic.shtml";

        private const int DefaultPort = 80;    // 80 is the default port number, and is never written in the camera address.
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
        /// Static, so once the user accepts the warning, no instance of this view model shows it
        /// again for the rest of the process. The dialog view model keeps its own separate flag.
        /// </summary>
        private static bool showAdvancedWarning = true;

        public GeneralInformationViewModel(
            Camera camera,
            IShell shell,
            ICameraService cameraService,
            IViewService viewService,
            Func<GeneralCameraInformation, IGeneralSettingsDialogViewModel> generalDialogProvider,
            IInternetSiteSyncService internetSiteSyncService,
            IRemoteAccessInformationService remoteAccessInformationService)
        {
            Parameter.RequiresNotNull(camera);
            this.shell = shell;
            this.cameraService = cameraService;
            this.viewService = viewService;
            this.camera = camera;
            this.generalSettingsDialogViewModelProvider = generalDialogProvider;
            this.internetSiteSyncService = internetSiteSyncService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            // Edit is allowed only while ControlVisibility is Visible, which means a configuration
            // with a status other than None has arrived.
            EditCommand = new RelayCommand(EditGeneralInformation, () => ControlVisibility == Visibility.Visible);
            ChangeNameCommand = new RelayCommand(UpdateName);
            DisplayCameraPageCommand = new RelayCommand(DisplayCameraPage);
            // Until the first Update, the name comes from the camera passed in and the model name
            // is empty.
            CameraName = camera.Name;
            ModelName = string.Empty;            
        }

        public string CameraName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Worked out again from the remote access service on every read, so it follows the current
        /// camera reference.
        /// </summary>
        public bool IsLocalAddress => !remoteAccessInformationService.IsRemote(camera);

        /// <summary>
        /// Remote cameras show a fixed resource text instead of an address. Local cameras show the
        /// shortened address, with ":port" appended unless the port is 80. For example, address A
        /// with port 8080 gives "A:8080", while port 80 gives just "A".
        /// </summary>
        public string DisplayAddress
        {
            get
            {
                if (!IsLocalAddress)
                {
                    return Resources.RemoteAccessAddress;
                }

                string printAddress = GetCameraAddress();
                if (camera.Port == DefaultPort)
                {
                    return printAddress;
                }

                return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", printAddress, camera.Port);
            }
        }

        public string ModelName
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        /// <summary>
        /// VideoSourceIndex is zero-based; the displayed port is one-based, so index 0 shows as
        /// port 1.
        /// </summary>
        public int VideoPort => camera.VideoSourceIndex + 1;

        public string VideoPortText => string.Format(CultureInfo.InvariantCulture, Resources.Configuration_VideoPort, camera.VideoSourceIndex + 1);

        public Visibility VideoPortVisibility => isMultiplePortDevice ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The controls stay collapsed while the status is None.
        /// </summary>
        public Visibility ControlVisibility => status != ConfigurationStatus.None ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Controls are disabled only while the status is Loading.
        /// </summary>
        public bool IsControlEnabled => status != ConfigurationStatus.Loading;

        public ICommand EditCommand { get; private set; }

        public ICommand ChangeNameCommand { get; private set; }

        public ICommand DisplayCameraPageCommand { get; private set; }

        /// <summary>
        /// A Loading configuration only records the status and refreshes bindings, keeping the
        /// previous camera, model and firmware. Any other status replaces the camera reference, so
        /// later address, port and remote checks use the new camera. A full notification is needed
        /// because properties such as DisplayAddress and ControlVisibility are computed and raise
        /// no notifications of their own.
        /// </summary>
        public void Update(CameraConfiguration cameraConfiguration)
        {
            Parameter.RequiresNotNull(cameraConfiguration);
            Log.Info("Updating with new configuration. Status: {0}", cameraConfiguration.Status);
            status = cameraConfiguration.Status;
            if (status == ConfigurationStatus.Loading)
            {
                NotifyAllPropertiesChanged();
                return;
            }

            camera = cameraConfiguration.Camera;
            isMultiplePortDevice = cameraConfiguration.IsMultiplePortDevice;
            firmwareVersion = cameraConfiguration.FirmwareVersion;
            ModelName = cameraConfiguration.ModelName;
            CameraName = cameraConfiguration.Camera.Name;
            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Sends whatever CameraName currently holds to the camera service, even when it is
        /// unchanged. The site sync task is started but not awaited.
        /// </summary>
        private void UpdateName()
        {
            Log.Info("ControlEvent - Change name");
            var newCameraName = CameraName;

            cameraService.ChangeName(camera.Id, newCameraName);
            SynchronizeCurrentSiteAsync().FailOnFaulted();
        }

        /// <summary>
        /// Only TelvonexWebException is caught and logged as a warning; any other exception faults
        /// the returned task.
        /// </summary>
        private async Task SynchronizeCurrentSiteAsync()
        {
            try
            {
                await internetSiteSyncService.SynchronizeCurrentSiteAsync(true, CancellationToken.None);
            }
            catch (TelvonexWebException ae)
            {
                Log.Warn("Error occurred with the request to SolmeBex.{0}", ae);
            }
        }

        private void EditGeneralInformation()
        {
            // The snapshot captures the display address and local flag as computed at this moment;
            // later changes do not reach the open dialog.
            IGeneralSettingsDialogViewModel dialogViewModel = generalSettingsDialogViewModelProvider.Invoke(
                new GeneralCameraInformation(camera.Address, camera.Port, CameraName, ModelName, firmwareVersion, camera.SerialNumber, DisplayAddress, IsLocalAddress, isMultiplePortDevice, VideoPort));
            Log.Info("ControlEvent - Edit general information");
            bool? result = viewService.ShowDialog<GeneralSettingsDialog>(this, dialogViewModel);
            // ShowDialog returns a nullable bool, so a cancel (false) and a null result both leave
            // the name untouched.
            if (result == true)
            {
                CameraName = dialogViewModel.Name;
                UpdateName();
            }
        }

        private void DisplayCameraPage()
        {
            Log.Info("ControlEvent - Display camera homepage");
            // Without an attached View no prompt is shown and the flag stays set. Declining
            // returns before the flag is cleared, so the warning appears again next time.
            if (showAdvancedWarning && View != null)
            {
                if (viewService.ShowMessageBox(this, Regex.Unescape(Resources.AdvancedWarning_Text), Resources.AdvancedWarning_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
                showAdvancedWarning = false;
            }

            // A Win32Exception from starting the browser is logged as a warning; other failures
            // are left to FailOnFaulted.
            shell.StartAsync(string.Format(CultureInfo.InvariantCulture, CameraWebPageLink, camera.Address, camera.Port), string.Empty, ProcessWindowStyle.Normal)
                 .Catch()
                 .Exception<Win32Exception>(e => Log.Warn("Failed to open home page: {0}", e))
                 .FailOnFaulted();
        }

        /// <summary>
        /// Splits the address on '.' and tests the first label as a GUID. For "&lt;guid&gt;.host"
        /// the result is the abbreviation constant followed by ".host". An address with no dot is
        /// tested as a whole. Replace swaps every occurrence of that label, not only the first.
        /// </summary>
        private string GetCameraAddress()
        {
            Guid addressInGuidFormat;
            var parts = camera.Address.Split('.');
            var isAddressInGuidFormat = Guid.TryParse(parts[0], out addressInGuidFormat);
            if (isAddressInGuidFormat)
            {
                return camera.Address.Replace(parts[0], TelvonexCamGuidAbbrevation);
            }

            return camera.Address;
        }
    }
}
