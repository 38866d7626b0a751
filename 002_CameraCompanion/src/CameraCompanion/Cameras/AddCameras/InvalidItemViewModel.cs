namespace CameraCompanion.Cameras.AddCameras
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using global::Common.OS;
    using CameraCompanion.Cameras.AddCameras.OtherSites;
    using CameraCompanion.Cameras.AddCameras.Private;
    using CameraCompanion.Properties;

    /// <summary>
    /// The view model for a camera marked as invalid.
    /// </summary>
    internal class InvalidItemViewModel : ViewModelBase, IInvalidItemViewModel
    {
        /// <summary>
        /// The camera webpage link.
        /// </summary>
        private const string CameraWebPageLink = "http://{0}:{1}/operator/basic.shtml";

        /// <summary>
        /// Camera webpage standard port.
        /// </summary>
        private const int DefaultPort = 80;

        /// <summary>
        /// Character used to separate the port from the address.
        /// </summary>
        private const char PortSeparator = ':';

        /// <summary>
        /// The shell.
        /// </summary>
        private readonly IShell shell;

        /// <summary>
        /// The camera status.
        /// </summary>
        private readonly CameraItemStatus status;

        /// <summary>
        /// The camera information.
        /// </summary>
        private readonly CameraInfo cameraInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidItemViewModel"/> class.
        /// </summary>
        /// <param name="parameters">The view model parameters</param>
        /// <param name="shell">
        /// The shell.
        /// </param>
        public InvalidItemViewModel(InvalidItemViewModelParameters parameters, IShell shell)
        {
            Parameter.RequiresNotNull(parameters, "parameters");
            Parameter.RequiresNotNull(shell, "shell");
            this.Address = parameters.Address;
            this.Port = parameters.Port;
            this.status = parameters.Status;
            this.cameraInfo = parameters.CameraInfo;
            // Not checked by the parameters and may be null.
            this.InternetCameraInfo = parameters.InternetCameraInfo;
            this.shell = shell;
            this.DisplayCameraPageCommand = new RelayCommand(this.DisplayCameraPage);
        }

        /// <summary>
        /// Event triggered when the tile is selected / unselected.
        /// </summary>
        // ReSharper disable UnusedMember.Global
        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged
        {
            // Handlers are never stored and the event is never raised, in line with IsSelected,
            // which is always false.
            add { }

            remove { }
        }

        /// <summary>
        /// Gets information about the internet camera if applicable.
        /// </summary>
        public InternetCameraInfo InternetCameraInfo { get; private set; }

        /// <summary>
        /// Gets a command for displaying the camera page.
        /// </summary>
        public System.Windows.Input.ICommand DisplayCameraPageCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="CameraItemStatus.Ok"/>.
        /// </summary>
        public static CameraItemStatus Status
        {
            // Static and always Ok. The item's real status is held in the status field used by
            // ToolTipText and TitleText.
            get { return CameraItemStatus.Ok; }
        }

        /// <summary>
        /// Gets the tool tip text based on the status.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                // Only the three statuses accepted by InvalidItemViewModelParameters can reach
                // here; any other throws.
                switch (this.status)
                {
                    case CameraItemStatus.InvalidFirmware:
                    case CameraItemStatus.NoLocalStorage:
                        // InvalidFirmware and NoLocalStorage share the upgrade tooltip.
                        return this.GetUpgradeableToolTip();
                    case CameraItemStatus.NotSupported:
                        return Resources.InvalidItem_UnsupportedToolTip;
                    default:
                        throw new InvalidOperationException("The status type is not valid: " + this.status);
                }
            }
        }

        /// <summary>
        /// Gets the title text based on the status.
        /// </summary>
        public string TitleText
        {
            get
            {
                switch (this.status)
                {
                    case CameraItemStatus.InvalidFirmware:
                    case CameraItemStatus.NoLocalStorage:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_InvalidFirmware);
                    case CameraItemStatus.NotSupported:
                        return string.Format(CultureInfo.CurrentCulture, Resources.AddCamera_UnSupportedDevice);
                    default:
                        throw new InvalidOperationException("The status type is not allowed for an invalid item: " + this.status);
                }
            }
        }

        /// <summary>
        /// Gets the camera ip address.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the current port.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Gets or sets the visibility of the invalid item.
        /// </summary>
        public System.Windows.Visibility FilterVisibility
        {
            get { return this.Get<System.Windows.Visibility>("FilterVisibility"); }

            set { this.Set(value, "FilterVisibility"); }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber
        {
            get { return "Invalid"; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the tile is selected.
        /// </summary>
        public bool IsSelected
        {
            // Always false and the setter ignores its value, so an invalid item can never become
            // selected.
            get { return false; }

            set { }
        }
        
        /// <summary>
        /// Gets the ip address and if there is a non default port, appends it.
        /// </summary>
        public string AddressAndNonDefaultPort
        {
            get
            {
                // Example: Address "host" with Port 8080 gives "host:8080"; with Port 80 it gives
                // just "host".
                if (this.Port != DefaultPort)
                {
                    return this.Address + PortSeparator + Port;
                }

                return Address;
            }
        }

        /// <summary>
        /// Returns a collection of the filterable parameters.
        /// </summary>
        /// <returns>
        /// An array of filter parameters
        /// </returns>
        public object[] GetFilterableObjects()
        {
            // Only the address takes part in filtering.
            return new object[] { this.Address };
        }

        /// <summary>
        /// Gets the tool tip text for a upgradeable camera.
        /// </summary>
        /// <returns>
        /// The tool tip text
        /// </returns>
        private string GetUpgradeableToolTip()
        {
            // Without camera info, the generic upgrade tooltip is used instead of the detailed
            // one.
            if (this.cameraInfo == null)
            {
                return Resources.InvalidItem_UpgradeToolTip;
            }

            // Regex.Unescape turns escape sequences such as \n in the resource text into real
            // characters. The format slots are {0} address with any non-default port, {1} serial,
            // {2} model and {3} firmware.
            return Regex.Unescape(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.InvalidItem_ExtendedUpgradeToolTip,
                    this.AddressAndNonDefaultPort,
                    this.cameraInfo.SerialNumber,
                    this.cameraInfo.ModelName,
                    this.cameraInfo.FirmwareVersion));
        }

        /// <summary>
        /// Displays the camera webpage.
        /// </summary>
        private void DisplayCameraPage()
        {
            Log.Info("ControlEvent - Display camera homepage");
            this.shell.StartAsync(string.Format(CultureInfo.InvariantCulture, CameraWebPageLink, this.Address, this.Port))
                .Catch().Exception<System.ComponentModel.Win32Exception>(
                    e =>
                    {
                        Log.Warn("Failed to open home page: {0}", e);
                    })
                .FailOnFaulted();
        }
    }
}
