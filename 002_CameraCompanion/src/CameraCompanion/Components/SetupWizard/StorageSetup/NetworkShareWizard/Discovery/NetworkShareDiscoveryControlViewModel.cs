/*
 * A network storage setup wizard page that searches the network for shares, lists what it finds
 * and records either the chosen device or a manual-entry choice into the wizard configuration.
 * Loading the page resets manual mode and runs SearchAsync. SearchAsync clears the list, replaces
 * the cancellation source and hands NetworkShareDeviceDiscovered to the discovery service as a
 * per-device callback. That callback drops link-local addresses and adds the rest on the UI
 * thread, selecting the first one. The searchCancellation field is shared by SearchAsync, Cancel
 * and OnUnloaded, so unloading stops whichever search is current.
 */
namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Discovery
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Core.Threading;
    using Telvonex.UI.Mvvm;
    using Telvonex.UI.UIDispatcher;

    using global::Common.Help;
    using CameraCompanion.Devices.Discovery.SimpleServiceDiscovery;

    using CameraCompanion.Devices.Storage.NetworkShares;
    using Services.Components.NetworkShares;
    using global::Common.OS;

    using Properties;

    [SuppressMessage(
        "Microsoft.Design",
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "It is not vital to dispose CancellationTokenSource.")]
    public class NetworkShareDiscoveryControlViewModel :
        NetworkShareWizardPage, 
        INetworkShareDiscoveryControlViewModel
    {
        private const string LinkLocalPrefix = "169.254.";
        /// <summary>
        /// Opened through the shell by OpenNetworkStoragePageCommand; a Win32Exception from the
        /// launch is only logged.
        /// </summary>
        private const string NetworkShareInformationUrl = "http://www.vendor.example/r/?keyword=storagesharefaq";

        private readonly INetworkShareDiscoveryService networkShareDiscoveryService;
        private readonly IDispatcherService dispatcherService;
        /// <summary>
        /// Builds the list item for each discovered device; it is invoked inside the UI-thread
        /// dispatch, not on the discovery callback thread.
        /// </summary>
        private readonly Func<NetworkShareDevice, INetworkStorageDeviceViewModel> provider;
        /// <summary>
        /// Shared by the manual-entry and double-click commands so the owning wizard can move on
        /// from this page.
        /// </summary>
        private readonly Func<Task> navigateTriggeredAction;
        /// <summary>
        /// Invoked only when a device is added while nothing is selected. SearchAsync does not
        /// clear the selection, so a repeated search normally does not invoke it again.
        /// </summary>
        private readonly Action deviceFoundAction;
        private readonly IShell shell;

        /// <summary>
        /// Null until the first search; each new search cancels the previous source and replaces it
        /// without disposing it.
        /// </summary>
        private CancellationTokenSource searchCancellation;

        public NetworkShareDiscoveryControlViewModel(
            IShell shell,
            INetworkShareDiscoveryService networkShareDiscoveryService,
            IDispatcherService dispatcherService,
            Func<NetworkShareDevice, INetworkStorageDeviceViewModel> networkShareDeviceProvider,
            Func<Task> navigateTriggeredAction,
            Action deviceFoundAction)
        {
            // Only these two dependencies are checked; the others are stored as given.
            Parameter.RequiresNotNull(navigateTriggeredAction, "navigateTriggeredAction");
            Parameter.RequiresNotNull(deviceFoundAction, "deviceFoundAction");
            
            this.shell = shell;
            this.networkShareDiscoveryService = networkShareDiscoveryService;
            this.dispatcherService = dispatcherService;
            this.navigateTriggeredAction = navigateTriggeredAction;
            this.deviceFoundAction = deviceFoundAction;
            this.provider = networkShareDeviceProvider;
            this.NetworkStorageDevices = new ObservableCollection<INetworkStorageDeviceViewModel>();
            this.SearchCommand = new RelayCommandAsync(SearchAsync);
            this.EnterManuallyCommand = new RelayCommandAsync(AddManuallyAsync);
            this.DoubleClickNetworkStorageDeviceCommand = new RelayCommandAsync(AddSelectionAsync);
            this.OpenNetworkStoragePageCommand = new RelayCommandAsync(OpenNetworkStoragePageAsync);
        }

        public RelayCommandAsync SearchCommand { get; private set; }

        public RelayCommandAsync EnterManuallyCommand { get; private set; }

        public RelayCommandAsync DoubleClickNetworkStorageDeviceCommand { get; private set; }

        public RelayCommandAsync OpenNetworkStoragePageCommand { get; private set; }

        /// <summary>
        /// Set by AddManuallyAsync and reset on every load; read by CanNavigateToNext and
        /// AppendConfigurationResult.
        /// </summary>
        public bool IsEnteringManually { get; set; }

        public Visibility ProgressVisibility
        {
            get
            {
                return this.IsSearching ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility RefreshButtonVisibility
        {
            get
            {
                return this.IsSearching ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Shown only once searching has stopped and the list is empty, for example after a failed
        /// search that found nothing.
        /// </summary>
        public Visibility NoNetworkStorageTextVisibility
        {
            get
            {
                return this.IsSearching == false
                    && this.NetworkStorageDevices.Any() == false ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsSearching
        {
            get { return this.Get<bool>(); }
            private set
            {
                this.Set(value);
                // The visibility and status properties are computed and raise no notifications of
                // their own, so this full refresh is what updates them in the view.
                this.NotifyAllPropertiesChanged();
            }
        }

        public bool SearchFailed
        {
            get { return this.Get<bool>(); }
            set { this.Set(value); }
        }

        public INetworkStorageDeviceViewModel CurrentNetworkStorageDevice
        {
            get { return this.Get<INetworkStorageDeviceViewModel>(); }
            set { this.Set(value); }
        }

        public ObservableCollection<INetworkStorageDeviceViewModel> NetworkStorageDevices
        {
            get { return this.Get<ObservableCollection<INetworkStorageDeviceViewModel>>(); }
            private set { this.Set(value); }
        }

        public string SearchStatusText
        {
            get
            {
                // The failure text wins over the searching text. SearchFailed is set in the catch
                // block before the finally block resets IsSearching, whose full refresh then shows
                // it.
                if (SearchFailed)
                {
                    return Resources.NetworkShareDiscovery_SearchFailed;
                }

                return IsSearching ? Resources.NetworkShareDiscovery_Searching : string.Empty;
            }
        }

        public override HelpId HelpId
        {
            get
            {
                return HelpId.NetworkShareDiscoveryDialog;
            }
        }

        public override bool CanNavigateToNext
        {
            get
            {
                // A selection usually exists without user action, because the first discovered
                // device is selected automatically.
                return this.IsEnteringManually || this.CurrentNetworkStorageDevice != null;
            }
        }

        public override bool CanNavigateToPrevious
        {
            get
            {
                return false;
            }
        }

        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync();

            // Reset so that coming back to the page starts in discovery mode rather than the
            // earlier manual choice.
            this.IsEnteringManually = false;
            await this.SearchAsync();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            Log.Info("Dialog unloading.");
            this.Cancel();
        }

        public override Task ApplyConfigurationResultAsync(
            NetworkShareWizardConfiguration configuration,
            bool navigatesToPrevious = false)
        {
            return TaskBuilder.FromIsCompleted();
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            // Every call blanks the discovery credentials and turns off automatic installation.
            // The device and admin address are written only for a non-manual selection, so a
            // manual choice leaves any earlier values of those two fields in place.
            configuration.IsEnteringManually = this.IsEnteringManually;
            configuration.IsAutomaticInstallation = false;
            configuration.DiscoveryUserName = string.Empty;
            configuration.DiscoveryPassword = string.Empty;

            if (this.IsEnteringManually == false
                && this.CurrentNetworkStorageDevice != null)
            {
                configuration.CurrentNetworkShareAdminPageAddress = this.CurrentNetworkStorageDevice.AdminPageAddress;
                configuration.Device = this.CurrentNetworkStorageDevice;
            }

            this.NotifyAllPropertiesChanged();
        }

        public override void Cancel()
        {
            if (this.searchCancellation != null)
            {
                Log.Info("Cancelling network share discovery search.");
                this.searchCancellation.Cancel();
            }
        }

        private async Task SearchAsync()
        {
            // The flags are set and the list is cleared before the service is called, so the view
            // shows progress and an empty list while the search runs.
            this.SearchFailed = false;
            this.IsSearching = true;
            this.NetworkStorageDevices.Clear();

            // Cancelling the old source first means a search started by the refresh command while
            // one is running does not leave the earlier search uncancelled.
            if (this.searchCancellation != null)
            {
                this.searchCancellation.Cancel();
            }

            this.searchCancellation = new CancellationTokenSource();

            try
            {
                Log.Info("Starting search for network shares...");
                CancellationToken searchCancellationToken = this.searchCancellation.Token;
                await this.networkShareDiscoveryService.SearchAsync(this.NetworkShareDeviceDiscovered, searchCancellationToken);
                Log.Info("Network share search completed successfully.");
            }
            catch (SsdpException ex)
            {
                Log.Warn("Search failed: {0}", ex);
                this.SearchFailed = true;
            }
            finally
            {
                this.IsSearching = false;
            }
        }

        private void NetworkShareDeviceDiscovered(NetworkShareDevice discoveredDevice)
        {
            // This check runs on the thread that calls back, before anything is queued to the UI
            // thread.
            if (IsAddressLinkLocal(discoveredDevice.Address))
            {
                Log.Warn("Network share device discovery filtered link local address: {0}", discoveredDevice.Address);
                return;
            }

            // The addition is queued without waiting, so the discovery callback returns at once;
            // the collection and the selection are changed only on the UI thread.
            this.dispatcherService.BeginDispatchOnUIThread(
                () =>
                {
                    this.NetworkStorageDevices.Add(this.provider(discoveredDevice));

                    if (this.CurrentNetworkStorageDevice == null)
                    {
                        // When nothing was selected, First() is the earliest device in the list,
                        // which after Clear is the device just added.
                        this.CurrentNetworkStorageDevice = this.NetworkStorageDevices.First();
                        this.deviceFoundAction();
                    }
                });
        }

        private static bool IsAddressLinkLocal(string address)
        {
            // A null address is not treated as link-local, so such a device is kept.
            return (address != null) && address.StartsWith(LinkLocalPrefix, StringComparison.Ordinal);
        }

        private async Task AddManuallyAsync()
        {
            // Set before awaiting navigation, so CanNavigateToNext is already true while the
            // navigation runs.
            this.IsEnteringManually = true;
            await this.navigateTriggeredAction();
        }

        private Task AddSelectionAsync()
        {
            // Navigates with the current selection as it is and leaves manual mode unchanged.
            return this.navigateTriggeredAction();
        }

        private async Task OpenNetworkStoragePageAsync()
        {
            try 
            {
                await this.shell.StartAsync(NetworkShareInformationUrl, string.Empty, ProcessWindowStyle.Normal);
            }
            catch (Win32Exception ex)
            {
                Log.Warn("Failed to open network share page: {0}", ex);
            }
        }
    }
}
