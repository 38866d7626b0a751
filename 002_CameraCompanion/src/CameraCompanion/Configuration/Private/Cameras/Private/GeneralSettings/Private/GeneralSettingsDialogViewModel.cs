/*
 * Backs the general settings dialog. It shows a GeneralCameraInformation snapshot read-only; only
 * Name can be edited, and it is checked by a CameraNameValidator. The caller reads Name back after
 * the dialog closes with a true result. The camera page command opens the camera's web page from
 * the snapshot's raw address and port, after a one-time warning tracked by this class's own static
 * flag.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.GeneralSettings.Private
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using Telvonex.UI.Mvvm.Validation;
    using global::Common.Help;
    using global::Common.OS;
    using CameraCompanion.Common.UI.ValidationRules;
    using Properties;

    internal class GeneralSettingsDialogViewModel : HelpEnabledDialogViewModelBase, IGeneralSettingsDialogViewModel
    {        
        /// <summary>
        /// {0} = raw snapshot address, {1} = snapshot port.
        /// </summary>
        private const string CameraWebPageLink = "http://{0}:{1}/operator/basic.shtml";

        private readonly GeneralCameraInformation generalCameraInformation;
        private readonly IShell shell;
        private readonly IViewService viewService;
        /// <summary>
        /// Static and separate from the information view model's flag, so accepting the warning
        /// here does not suppress it there.
        /// </summary>
        private static bool showAdvancedWarning = true;

        public GeneralSettingsDialogViewModel(GeneralCameraInformation generalCameraInformation, IHelpService helpService, IShell shell, IViewService viewService)
            : base(HelpId.GeneralSettings, helpService)
        {
            Parameter.RequiresNotNull(generalCameraInformation, nameof(generalCameraInformation));
            Parameter.RequiresNotNull(helpService, nameof(helpService));
            Parameter.RequiresNotNull(shell, nameof(shell));
            Parameter.RequiresNotNull(viewService, nameof(viewService));
            this.generalCameraInformation = generalCameraInformation;
            this.shell = shell;
            this.viewService = viewService;
            // The name starts as the snapshot name; the validator is registered after this
            // assignment.
            Name = generalCameraInformation.Name;
            RegisterValidators(() => Name, new CameraNameValidator());

            DisplayCameraPageCommand = new RelayCommand(DisplayCameraPage);
        }

        public ICommand DisplayCameraPageCommand { get; private set; }

        public string Name
        {
            get { return Get<string>(); }
            // Raising notifications for every property on each change keeps HasName and the
            // validation state in step with the edited text.
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// False for both null and an empty string.
        /// </summary>
        public bool HasName => !string.IsNullOrEmpty(Name);

        public string SerialNumber => generalCameraInformation.SerialNumber;

        public string Address => generalCameraInformation.Address;

        public int Port => generalCameraInformation.Port;

        public string DisplayAddress => generalCameraInformation.DisplayAddress;

        public bool IsLocalAddress => generalCameraInformation.IsLocalAddress;

        public string FirmwareVersion => generalCameraInformation.FirmwareVersion;

        public string ModelName => generalCameraInformation.ModelName;

        public int VideoPort => generalCameraInformation.VideoPort;

        /// <summary>
        /// Collapsed for single-port devices, so the one-based VideoPort number is shown only when
        /// the camera has several ports.
        /// </summary>
        public Visibility VideoPortVisibility => IsMultiplePortDevice ? Visibility.Visible : Visibility.Collapsed;

        private bool IsMultiplePortDevice => generalCameraInformation.IsMultiplePortDevice;

        private void DisplayCameraPage()
        {
            Log.Info("ControlEvent - Display camera homepage");
            // With no View attached, the prompt is skipped and the flag stays set; answering
            // anything but Yes aborts and keeps the warning for next time.
            if (showAdvancedWarning && View != null)
            {
                if (viewService.ShowMessageBox(this, Regex.Unescape(Resources.AdvancedWarning_Text), Resources.AdvancedWarning_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
                showAdvancedWarning = false;
            }

            // Uses Address, not DisplayAddress, so a shortened GUID or a remote text never reaches
            // the link.
            shell.StartAsync(string.Format(CultureInfo.InvariantCulture, CameraWebPageLink, Address, Port), string.Empty, ProcessWindowStyle.Normal)
                .Catch()
                .Exception<Win32Exception>(e => Log.Warn("Failed to open home page: {0}", e))
                .FailOnFaulted();
        }
    }
}
