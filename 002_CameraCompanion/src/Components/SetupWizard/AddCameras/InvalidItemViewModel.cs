namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Extensions;
    using Telvonex.Core.Logging;
    using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;
    using Properties;
    using Telvonex.UI.Mvvm;
    using global::Common.OS;
    using CameraCompanion.Cameras.AddCameras.Private;

    /// <summary>
    /// A view model for an invalid item.
    /// </summary>
    public class InvalidItemViewModel : ViewModelBase, IInvalidItemViewModel
    {
        /// <summary>
        /// The link to a camera webpage.
        /// </summary>
        private const string CameraWebPageLink = "http://{0}:{1}/operator/basic.shtml";

        /// <summary>
        /// The default port value.
        /// </summary>
        private const int DefaultPort = 80;

        /// <summary>
        /// The port separating character.
        /// </summary>
        private const char PortSeparator = ':';

        private readonly IShell shell;
        private readonly CameraItemStatus status;
        private readonly CameraInfo cameraInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidItemViewModel"/> class.
        /// </summary>
        /// <param name="parameters">
        /// The parameters required to initialize the class
        /// </param>
        /// <param name="shell">
        /// The shell used to open the camera web page.
        /// </param>
        public InvalidItemViewModel(InvalidItemViewModelParameters parameters, IShell shell)
        {
            Parameter.RequiresNotNull(parameters, "parameters");
            Parameter.RequiresNotNull(shell, "shell");

            this.Address = parameters.Address;
            this.Port = parameters.Port;
            this.status = parameters.Status;
            this.cameraInfo = parameters.CameraInfo;
            this.InternetCameraInfo = parameters.InternetCameraInfo;

            this.shell = shell;
            this.DisplayCameraPageCommand = new RelayCommand(this.DisplayCameraPage);
        }

        /// <summary>
        /// Never raised, since an invalid item can not be selected.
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

        /// <summary>
        /// Gets information about the other site in case of a camera added through a
        /// siteconnection.
        /// </summary>
        public OtherSites.InternetCameraInfo InternetCameraInfo { get; private set; }

        /// <summary>
        /// Gets the command for displaying a camera page.
        /// </summary>
        public ICommand DisplayCameraPageCommand { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the device is supported or not.
        /// </summary>
        public CameraItemStatus Status
        {
            get
            {
                return this.status;
            }
        }

        /// <summary>
        /// Gets a value indicating the tooltip status.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                switch (this.status)
                {
                    case CameraItemStatus.InvalidFirmware:
                    case CameraItemStatus.NoLocalStorage:
                        return this.GetUpgradeableToolTip();
                    case CameraItemStatus.NotSupported:
                        return Resources.InvalidItem_UnsupportedToolTip;
                    default:
                        throw new InvalidOperationException("The status type is not valid: " + this.status);
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="System.String" /> containing the text to show in the title row for this item.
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
                        throw new InvalidOperationException(
                            "The status type is not allowed for an invalid item: " + this.status);
                }
            }
        }

        /// <summary>
        /// Gets the address of the device.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Gets the port of the device.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Gets or sets the visibility of the camera, depending on if it matching the filter or not.
        /// </summary>
        public Visibility FilterVisibility
        {
            get { return this.Get<Visibility>(); }
            set { this.Set(value, fieldName: "FilterVisibility"); }
        }

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        public string SerialNumber => "Invalid";

        /// <summary>
        /// Gets a value indicating whether the device is selected in the discovered list.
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
        /// Gets the address of the device, followed by the port when it is not the default one.
        /// </summary>
        public string AddressAndNonDefaultPort
        {
            get
            {
                if (this.Port != DefaultPort)
                {
                    return this.Address + PortSeparator + this.Port;
                }

                return this.Address;
            }
        }

        /// <summary>
        /// Gets the values that should be searched through when filtering the camera.
        /// </summary>
        /// <returns>
        /// An array containing some or all the properties that should be searched through on the object.
        /// </returns>
        public object[] GetFilterableObjects()
        {
            return new object[] { this.Address };
        }

        /// <summary>
        /// Gets a string containing the tooltip for upgradeable items.
        /// </summary>
        /// <returns>A string containing the tooltip for upgradeable items.</returns>
        private string GetUpgradeableToolTip()
        {
            if (this.cameraInfo == null)
            {
                return Resources.InvalidItem_UpgradeToolTip;
            }

            return Regex.Unescape(string.Format(
                CultureInfo.CurrentCulture,
                Resources.InvalidItem_ExtendedUpgradeToolTip,
                this.AddressAndNonDefaultPort,
                this.cameraInfo.SerialNumber,
                this.cameraInfo.ModelName,
                this.cameraInfo.FirmwareVersion));
        }

        /// <summary>
        /// Opens a webpage with the camera page.
        /// </summary>
        private void DisplayCameraPage()
        {
            Log.Info("ControlEvent - Display camera homepage");

            this.shell.StartAsync(
                string.Format(
                    CultureInfo.InvariantCulture,
                    CameraWebPageLink,
                    this.Address,
                    this.Port),
                        string.Empty,
                        ProcessWindowStyle.Normal)
                .Catch()
                .Exception<Win32Exception>(e => Log.Warn("Failed to open home page: {0}", e))
                .FailOnFaulted();
        }
    }
}
