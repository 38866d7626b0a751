/*
 * Backs the recordings storage dialog for one camera, where the user picks SD card or network
 * share storage and how many days recordings are kept. The constructor only copies parameters and
 * sets the day count. The two child view models are created in OnLoaded, SD card first, because
 * its capability flag drives the initial selection made right after. Selection changes and SD
 * child property changes re-notify every property, so IsOkEnabled and the day controls follow
 * them. On OK the day count is written into the chosen storage configurations, and for SD cards
 * the child's format warning check supplies the OK result.
 */
using Common.Help;
using Common.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    internal class StorageDialogViewModel : HelpEnabledDialogViewModelBase, IStorageDialogViewModel
    {
        /// <summary>
        /// Upper bound for the day validator; choosing maximum storage sets exactly this value, and
        /// IsUsingMaxStorage is true only at it.
        /// </summary>
        public const int MaxNumberOfDaysAllowedValue = 6993;
        private const int MinNumberOfDaysAllowedValue = 1;
        /// <summary>
        /// Day count restored when maximum storage is switched off.
        /// </summary>
        private const int DefaultMaxDays = 14;

        private readonly string modelName;
        private readonly bool isMultiplePortDevice;
        private readonly bool isMultipleViewDevice;
        private readonly string firmwareVersion;
        private readonly bool hasPirSupport;
        private readonly ICleanupAgeNetworkShareDefaultSetting cleanupAgeNetworkShareDefaultSetting;
        private readonly Camera camera;
        /// <summary>
        /// Maps each storage configuration to its cameras; OnLoaded splits the SD card entries and
        /// the network share entry out of this map.
        /// </summary>
        private readonly IDictionary<StorageConfiguration, IList<Camera>> storageConfigurations;
        private readonly StorageStatus storageStatus;
        /// <summary>
        /// Null when no retention was passed in, which lets selecting the network share replace the
        /// general default with the network share default.
        /// </summary>
        private readonly int? cleanupMaxAgeDays;
        private readonly IHelpService helpService;
        private readonly Func<SDCardStorageViewModelParameters, ISDCardStorageControlViewModel> sdCardStorageViewModelProvider;
        private readonly Func<NetworkShareViewModelParameters, INetworkShareControlViewModel> networkShareControlViewModelProvider;
        private readonly StorageConfiguration selectedStorage;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1118:ParameterMustNotSpanMultipleLines", Justification = "Suppressing rule to avoid creation of new class for provider func.")]
        public StorageDialogViewModel(
            StorageDialogViewModelParameters parameters,
            IHelpService helpService,
            ICleanupMaxAgeDefaultValueSetting cleanupMaxAgeDefaultValueSetting,
            ICleanupAgeNetworkShareDefaultSetting cleanupAgeNetworkShareDefaultSetting,
            Func<SDCardStorageViewModelParameters, ISDCardStorageControlViewModel> sdCardStorageViewModelProvider,
            Func<NetworkShareViewModelParameters, INetworkShareControlViewModel> networkShareControlViewModelProvider)
            : base(HelpId.RecordingsSdCard, helpService)
        {
            Parameter.RequiresNotNull(parameters);

            this.helpService = helpService;
            this.cleanupAgeNetworkShareDefaultSetting = cleanupAgeNetworkShareDefaultSetting;
            this.sdCardStorageViewModelProvider = sdCardStorageViewModelProvider;
            this.networkShareControlViewModelProvider = networkShareControlViewModelProvider;
            modelName = parameters.ModelName;
            isMultiplePortDevice = parameters.IsMultiplePortDevice;
            hasPirSupport = parameters.HasPirSupport;
            storageStatus = parameters.StorageStatus;
            firmwareVersion = parameters.FirmwareVersion;
            isMultipleViewDevice = parameters.IsMultipleViewDevice;
            cleanupMaxAgeDays = parameters.CleanupMaxAgeDays;
            camera = parameters.Camera;
            selectedStorage = parameters.SelectedStorage;
            storageConfigurations = parameters.StorageConfigurations;

            // With no saved value the general default applies; for example, a null saved count and
            // a setting of 30 put "30" in the text box.
            NumberOfDaysToStore = parameters.CleanupMaxAgeDays ?? cleanupMaxAgeDefaultValueSetting.Value;
        }

        public INetworkShareControlViewModel NetworkShareControlViewModel { get; private set; }

        public ISDCardStorageControlViewModel SDCardStorageControlViewModel { get; private set; }

        public bool IsOkEnabled
        {
            get
            {
                // When SD card is selected, the SD child decides. Otherwise OK needs the network
                // share selected, its child created and its configuration reported valid, so with
                // neither option selected the result is false.
                return IsSDCardSelected ? SDCardStorageControlViewModel.IsConfigurationOk : IsNetworkShareSelected && NetworkShareControlViewModel != null && NetworkShareControlViewModel.IsConfigurationOk();
            }
        }

        /// <summary>
        /// The value is kept as text so the validator registered in OnLoaded can check what was
        /// typed; the getter parses and the setter formats it with the current culture.
        /// </summary>
        public int NumberOfDaysToStore
        {
            get
            {
                return int.Parse(NumberOfDaysToStoreString, CultureInfo.CurrentCulture);
            }

            set
            {
                NumberOfDaysToStoreString = value.ToString(CultureInfo.CurrentCulture);
            }
        }

        public string NumberOfDaysToStoreString
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public StorageConfiguration NetworkShareConfiguration
        {
            // Reads through to the network share child, so it is only usable after OnLoaded has
            // created it.
            get { return NetworkShareControlViewModel.StorageConfiguration; }
        }

        public bool HasSDCardCapability
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        public string KeepRecordingsMessage
        {
            get { return Resources.StorageDialogViewModel_DaysToKeep; }
        }

        public int MaxNumberOfDaysAllowed
        {
            get { return MaxNumberOfDaysAllowedValue; }
        }

        public int MinNumberOfDaysAllowed
        {
            get { return MinNumberOfDaysAllowedValue; }
        }

        /// <summary>
        /// Setting true stores 6993 days, while setting false resets the count to 14 rather than to
        /// the earlier value; both re-notify every property so IsDaysToStoreEnabled updates.
        /// </summary>
        public bool IsUsingMaxStorage
        {
            get
            {
                return NumberOfDaysToStore.Equals(MaxNumberOfDaysAllowed);
            }

            set
            {
                NumberOfDaysToStore = value ? MaxNumberOfDaysAllowed : DefaultMaxDays;
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsSDCardSelected
        {
            get
            {
                return Get<bool>();
            }

            set
            {
                Set(value);
                // Re-notifying all properties refreshes IsOkEnabled and the day controls after the
                // switch.
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsNetworkShareSelected
        {
            get
            {
                return Get<bool>();
            }

            set
            {
                Set(value);
                if (value)
                {
                    // A retention that was passed in takes priority; only without one does
                    // selecting the network share switch the count to the network share default.
                    if (!cleanupMaxAgeDays.HasValue)
                    {
                        NumberOfDaysToStore = cleanupAgeNetworkShareDefaultSetting.Value;
                    }
                }

                NotifyAllPropertiesChanged();

                // The child does not exist until InitializeNetworkShareControlViewModel has run;
                // once it does, it is told that it has been selected.
                if (NetworkShareControlViewModel != null)
                {
                    NetworkShareControlViewModel.NotifySelected();
                }
            }
        }

        public bool IsDaysToStoreEnabled
        {
            get
            {
                return !IsUsingMaxStorage;
            }
        }

        /// <summary>
        /// Returns each SD card configuration with the IDs of its cameras, as reported by the SD
        /// child.
        /// </summary>
        public IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> GetSDCardStorageConfigurations()
        {
            return SDCardStorageControlViewModel.GetSDCardStorageConfigurations();
        }
        
        public override void OnLoaded()
        {
            // Limits the typed day count to the range 1 through 6993.
            RegisterValidators(() => NumberOfDaysToStoreString, new NumberValidationRule(MinNumberOfDaysAllowed, MaxNumberOfDaysAllowed));
            
            // SD card goes first because SetSelectedStorage reads HasSDCardCapability, which this
            // call sets, and both children must exist before the selection setters run.
            InitializeSDCardStorageViewModel();
            InitializeNetworkShareControlViewModel();

            SetSelectedStorage(selectedStorage);
        }

        public override void OnUnloaded()
        {
            // Removes the subscription made in InitializeSDCardStorageViewModel.
            SDCardStorageControlViewModel.PropertyChanged -= HandlePropertyChanged;
        }

        protected override bool OnOk()
        {
            if (IsNetworkShareSelected)
            {
                // For a network share, the count goes to the single share configuration and then
                // the base OK handling runs.
                NetworkShareConfiguration.CleanUpMaxAgeForDisk = NumberOfDaysToStore;
            }
            else if (IsSDCardSelected)
            {
                foreach (var storageConfiguration in GetSDCardStorageConfigurations().Keys)
                {
                    storageConfiguration.CleanUpMaxAgeForDisk = NumberOfDaysToStore;
                }

                // Every SD configuration gets the same count, and the format warning check's
                // result is returned in place of the base OK handling.
                return SDCardStorageControlViewModel.CheckSdCardFormatWarning();
            }

            return base.OnOk();
        }

        private void OpenStorageTroubleshooting()
        {
            Log.Info("ControlEvent - show storage troubleshooting");
            helpService.ShowHelp(this, HelpId.RecordingsTroubleshooting);
        }

        private void InitializeNetworkShareControlViewModel()
        {
            // Takes the first network share configuration, or null if there is none; null also
            // makes the child receive NotConfigured instead of the camera's storage status.
            var networkShareConfiguration = storageConfigurations.Keys.FirstOrDefault(c => c.IsNetworkShare);
            var showStorageTroubleshootingCommand = new RelayCommand(OpenStorageTroubleshooting);
            var networkShareStorageStatus = networkShareConfiguration != null ? storageStatus : StorageStatus.NotConfigured;
            NetworkShareControlViewModel = networkShareControlViewModelProvider(
                new NetworkShareViewModelParameters(
                    networkShareConfiguration,
                    networkShareStorageStatus,
                    camera,
                    modelName,
                    isMultiplePortDevice,
                    isMultipleViewDevice,
                    hasPirSupport,
                    firmwareVersion,
                    showStorageTroubleshootingCommand,
                    OkCommand));
        }

        private void InitializeSDCardStorageViewModel()
        {
            var showStorageTroubleshootingCommand = new RelayCommand(OpenStorageTroubleshooting);
            // True when any configuration is an SD card; without one, SetSelectedStorage falls
            // back to network share.
            HasSDCardCapability = storageConfigurations.Keys.Any(c => c.IsSDCard);
            // Copies only the SD card entries into a new dictionary for the child.
            var sdCardStorageConfigurations = storageConfigurations.Where(c => c.Key.IsSDCard).ToDictionary(c => c.Key, c => c.Value);
            SDCardStorageViewModelParameters parameters = new SDCardStorageViewModelParameters(camera,
                                                                                               showStorageTroubleshootingCommand,
                                                                                               sdCardStorageConfigurations);
            SDCardStorageControlViewModel = sdCardStorageViewModelProvider(parameters);
            // Any SD child property change re-notifies all of this view model's properties, which
            // keeps IsOkEnabled current.
            SDCardStorageControlViewModel.PropertyChanged += HandlePropertyChanged;
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// With SD capability and a null or SD card selection, SD card is chosen. With SD
        /// capability and a network share selection, network share is chosen. Without SD
        /// capability, network share is chosen whatever the selection. In each case the true setter
        /// runs before the false one.
        /// </summary>
        private void SetSelectedStorage(StorageConfiguration selectedConfiguration)
        {
            var isSelectedSdCard = selectedConfiguration != null && selectedConfiguration.IsSDCard;
            var isSelectedNetworkShare = selectedConfiguration != null && selectedConfiguration.IsNetworkShare;

            if (HasSDCardCapability && (isSelectedSdCard || !isSelectedNetworkShare))
            {
                IsSDCardSelected = true;
                IsNetworkShareSelected = false;
            }
            else
            {
                IsNetworkShareSelected = true;
                IsSDCardSelected = false;
            }
        }
    }
}
