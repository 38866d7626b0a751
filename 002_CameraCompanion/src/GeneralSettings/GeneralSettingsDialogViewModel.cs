using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using Common.Help;
using CameraCompanion.Components.SetupWizard.AddCameras;
using CameraCompanion.Controls;
using CameraCompanion.Properties;
using Common.OS;

namespace CameraCompanion.Components.Configuration.Cameras.GeneralSettings
{
    /// <summary>
    /// View model for the general information part of the dialog window for managing general settings.
    /// </summary>
    public class GeneralSettingsDialogViewModel : HelpEnabledDialogViewModelBase, IGeneralSettingsDialogViewModel
    {
        /// <summary>
        /// Same link format as GeneralInformationViewModel, so both open the same page for the same
        /// address and port.
        /// </summary>
        private const string CameraWebPageLink = "http://{0}:{1}/operator/basic.shtml";
        private readonly GeneralCameraInformation generalCameraInformation;
        private readonly IShell shell;
        private readonly IViewService viewService;

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralSettingsDialogViewModel"/> class.
        /// </summary>
        /// <param name="generalCameraInformation">The general camera information</param>
        /// <param name="helpService">The help service.</param>
        /// <param name="shell">The shell service.</param>
        /// <param name="viewService">The view service.</param>
        /// <exception cref="System.ArgumentNullException">Thrown on null <paramref name="generalCameraInformation"/>, <paramref name="helpService"/>, 
        /// <paramref name="shell"/> or <paramref name="viewService"/></exception>
        public GeneralSettingsDialogViewModel(GeneralCameraInformation generalCameraInformation, IHelpService helpService, IShell shell, IViewService viewService)
            : base(HelpId.EditGeneralInformationDialog, helpService)
        {
            // All four arguments are checked here. The help service has already been passed to the
            // base constructor before this check runs.
            Parameter.RequiresNotNull(generalCameraInformation, "generalCameraInformation");
            Parameter.RequiresNotNull(helpService, "helpService");
            Parameter.RequiresNotNull(shell, "shell");
            Parameter.RequiresNotNull(viewService, "viewService");

            this.generalCameraInformation = generalCameraInformation;
            this.shell = shell;
            this.viewService = viewService;

            // Starts from the current name. The caller reads Name back only when the dialog
            // returns true.
            Name = generalCameraInformation.Name;

            // Only the edited name is validated; every other property is read-only and comes from
            // the snapshot.
            RegisterValidators(() => Name, new NameStringValidator());

            DisplayCameraPageCommand = new RelayCommand(DisplayCameraPage);
        }

        /// <summary>
        /// Gets the display camera page command.
        /// </summary>
        public ICommand DisplayCameraPageCommand { get; private set; }

        /// <summary>
        /// Gets or sets the name of the camera.
        /// </summary>
        /// <value>The name of the camera.</value>
        public string Name
        {
            get
            {
                return Get<string>();
            }

            set
            {
                Set(value);
                // Notifies every property after each change, which keeps HasName and anything
                // derived from Name current.
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the view model has a name.
        /// </summary>
        public bool HasName
        {
            get
            {
                // A null or empty name counts as no name, while a whitespace-only name counts as a
                // name here.
                return !string.IsNullOrEmpty(Name);
            }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public string SerialNumber
        {
            get
            {
                return generalCameraInformation.SerialNumber;
            }
        }

        /// <summary>
        /// Gets the camera address.
        /// </summary>
        public string Address
        {
            get
            {
                return generalCameraInformation.Address;
            }
        }

        /// <summary>
        /// Gets the port of the camera.
        /// </summary>
        public int Port
        {
            get
            {
                return generalCameraInformation.Port;
            }
        }

        /// <summary>
        /// Gets a displayable address (this format only).
        /// </summary>
        public string DisplayAddress
        {
            get
            {
                return generalCameraInformation.DisplayAddress;
            }
        }

        /// <summary>
        /// Gets a value indicating wether the address is a local address
        /// </summary>
        public bool IsLocalAddress
        {
            get
            {
                return generalCameraInformation.IsLocalAddress;
            }
        }

        /// <summary>
        /// Gets the firmware version of the camera
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return generalCameraInformation.FirmwareVersion;
            }
        }

        /// <summary>
        /// Gets the model name of the camera
        /// </summary>
        public string ModelName
        {
            get
            {
                return generalCameraInformation.ModelName;
            }
        }

        /// <summary>
        /// Gets the camera video port.
        /// </summary>
        public int VideoPort 
        {
            get
            {
                return generalCameraInformation.VideoPort;
            }
        }

        /// <summary>
        /// Gets the video port visibility.
        /// </summary>
        public Visibility VideoPortVisibility
        {
            get
            {
                // Collapsed for single-port cameras, so the one-based VideoPort is not shown for
                // them.
                return IsMultiplePortDevice ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the camera can have multiple video ports.
        /// </summary>
        private bool IsMultiplePortDevice 
        {
            get
            {
                return generalCameraInformation.IsMultiplePortDevice;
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

            // The flag is static and shared by all dialog instances, but it is separate from the
            // one in GeneralInformationViewModel. Confirming in one still warns in the other. With
            // no View, the page opens without a warning.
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

                // Cleared only on Yes, so declining keeps the warning for the next attempt.
                showAdvancedWarning = false;
            }

            // Uses the raw Address and Port from the snapshot, not DisplayAddress. A
            // Win32Exception is only logged; other faults go to FailOnFaulted.
            shell.StartAsync(string.Format(CultureInfo.InvariantCulture, CameraWebPageLink, Address, Port), string.Empty, System.Diagnostics.ProcessWindowStyle.Normal)
                          .Catch().Exception<System.ComponentModel.Win32Exception>(e => Log.Warn("Failed to open home page: {0}", e)).FailOnFaulted();
        }
    }
}
