/*
 * Drives the storage step of the setup wizard. ApplyConfigurationResult takes the cameras added in
 * earlier steps, leaving out those added from other sites, and asks the storage setup service
 * which of them need network storage. It sorts the resulting view models into an unassigned list
 * (NetworkShareCameras) and an already configured list (ConfiguredNetworkShareCameras). The user
 * selects unassigned cameras and opens the add-network-share dialog; cameras that come back with
 * share info move to the configured list, and removing a share moves them back and clears
 * ShareToInstall on the stored WizardCamera. One CancellationTokenSource per apply is cancelled
 * when the page unloads or the wizard goes back, and a page with no camera needing storage marks
 * itself skipped and moves on by itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.SetupWizard;
using CameraCompanion.Components.SetupWizard.StorageSetup;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard;
using Common.Help;

namespace CameraCompanion.Devices.Storage
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "It is not vital to dispose CancellationTokenSource.")]
    internal class StorageSetupControlViewModel : WizardPageViewModelBase, IStorageSetupControlViewModel
    {
        /// <summary>
        /// Upper bound for automatic preselection and the threshold for the too-many-cameras
        /// warning; preselection counts every entry sharing a serial number.
        /// </summary>
        private const int MaxPreselectedCameras = 16;

        private readonly IViewService viewService;
        private readonly ICommandManagerService commandManagerService;
        private readonly IStorageSetupService storageSetupService;
        private readonly Action navigateToNextPageAction;
        private readonly Func<WizardCamera, IWizardStorageCameraViewModel> storageCameraProvider;
        private readonly Func<IEnumerable<IWizardStorageCameraViewModel>, IAddNetworkShareWizardDialogViewModel> addNetworkShareWizardProvider;
        /// <summary>
        /// Kept from the last ApplyConfigurationResult so FindWizardCamera can look up the
        /// WizardCamera objects whose ShareToInstall is cleared.
        /// </summary>
        private ConfigurationResult storedConfigurationResult;
        /// <summary>
        /// Replaced on each apply and cancelled by OnUnloaded and OnNavigatingToPrevious; it is
        /// null before the first apply, which is why those callers check it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public StorageSetupControlViewModel(
            Action navigateToNextPageAction,
            Func<WizardCamera, IWizardStorageCameraViewModel> storageCameraProvider,
            ICommandManagerService commandManagerService,
            IViewService viewService,
            Func<IEnumerable<IWizardStorageCameraViewModel>, IAddNetworkShareWizardDialogViewModel> func,
            IStorageSetupService storageSetupService)
        {
            // Only this argument is checked; the other dependencies are stored as given.
            Parameter.RequiresNotNull(navigateToNextPageAction, "navigateToNextPageAction");

            this.storageCameraProvider = storageCameraProvider;
            this.commandManagerService = commandManagerService;
            this.navigateToNextPageAction = navigateToNextPageAction;
            this.viewService = viewService;
            this.addNetworkShareWizardProvider = func;
            this.storageSetupService = storageSetupService;

            ConfiguredNetworkShareCameras = new ObservableCollection<IWizardStorageCameraViewModel>();
            NetworkShareCameras = new SelectableCollection<IWizardStorageCameraViewModel>();
            ConnectNetworkShareCommand = new RelayCommand(ConnectNetworkShare, CanConnectNetworkShare);
            // The command parameter is taken as the share path; a non-string parameter becomes
            // null and then matches only cameras whose NetworkSharePath is null.
            RemoveNetworkShareCommand = new RelayCommand(path => this.RemoveNetworkShare(path as string));
        }

        public ICommand ConnectNetworkShareCommand { get; private set; }
        public ICommand RemoveNetworkShareCommand { get; private set; }

        public SelectableCollection<IWizardStorageCameraViewModel> NetworkShareCameras
        {
            get { return Get<SelectableCollection<IWizardStorageCameraViewModel>>(); }
            private set
            {
                Set(value);
                // Raising every property lets the derived visibility and description properties
                // refresh together with the collection.
                NotifyAllPropertiesChanged();
            }
        }

        public ObservableCollection<IWizardStorageCameraViewModel> ConfiguredNetworkShareCameras
        {
            get { return Get<ObservableCollection<IWizardStorageCameraViewModel>>(); }
            private set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public override HelpId HelpId
        {
            get { return HelpId.Storage; }
        }

        public override bool CanNavigateToNext
        {
            // Forward navigation stays blocked while the storage service retrieval is running.
            get { return !IsWorking; }
        }

        /// <summary>
        /// Set by the apply logic when no camera needs a network share; when true,
        /// OnNavigatingToNext skips its confirmation prompt.
        /// </summary>
        public override bool IsSkipped
        {
            get;
            protected set;
        }

        public bool IsWorking
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
                // Forces WPF to re-run CanExecute, so ConnectNetworkShareCommand updates as work
                // starts and stops.
                commandManagerService.InvalidateRequerySuggested();
            }
        }

        public Visibility ProgressVisibility
        {
            get { return IsWorking ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility NetworkShareCamerasVisibility
        {
            get { return IsWorking ? Visibility.Collapsed : Visibility.Visible; }
        }

        public string StorageSetupDescription
        {
            get
            {
                return NetworkShareCameras.Any()
                           ? Resources.StorageSetupControlViewModel_NoNetworkShareHasBeenSetup
                           : Resources.StorageSetupControlViewModel_NetworkShareHasBeenSetup;
            }
        }

        public Visibility ConnectNetworkShareVisibility
        {
            get
            {
                return !IsWorking && NetworkShareCameras.Any()
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The warning appears once more than 16 entries are selected, whether chosen by
        /// preselection or by the user.
        /// </summary>
        public Visibility TooManyCamerasPerNasWarningVisibility
        {
            get
            {
                return NetworkShareCameras.CountSelected > MaxPreselectedCameras
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// True when any camera needs storage, with or without a share; false means the page has
        /// nothing to show.
        /// </summary>
        private bool ContainsNetworkSharecameras
        {
            get { return NetworkShareCameras.Any() || ConfiguredNetworkShareCameras.Any(); }
        }

        public override void OnLoaded()
        {
            // Paired with the unsubscribe in OnUnloaded; the handler keeps the selection in step
            // across entries with the same serial number.
            NetworkShareCameras.SelectionChanged += this.NetworkShareCamerasOnSelectionChanged;
        }

        public override void OnUnloaded()
        {
            if (cancellationTokenSource != null)
            {
                Log.Info("Canceling storage setup");
                cancellationTokenSource.Cancel();
            }

            NetworkShareCameras.SelectionChanged -= this.NetworkShareCamerasOnSelectionChanged;
            base.OnUnloaded();
        }

        public override void ApplyConfigurationResult(ConfigurationResult configurationResult)
        {
            // Starts the asynchronous retrieval and returns at once; progress is shown through
            // IsWorking meanwhile.
            ApplyConfigurationResultAsync(configurationResult).FailOnFaulted();
        }

        /// <summary>
        /// This page adds nothing through this hook.
        /// </summary>
        public override void AppendConfigurationResult(ConfigurationResult configurationResult)
        {
        }

        public override bool OnNavigatingToNext()
        {
            // The prompt appears only when no camera has a share and the page was not skipped; No
            // is the default button, and any answer other than Yes keeps the user on this page.
            if (!ConfiguredNetworkShareCameras.Any() && !IsSkipped)
            {
                var result = viewService.ShowMessageBox(
                    this,
                    Regex.Unescape(Resources.StorageSetup_NoSharesAdded),
                    Resources.StorageSetup_Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No);

                if (result != MessageBoxResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        public override bool OnNavigatingToPrevious()
        {
            if (cancellationTokenSource != null)
            {
                Log.Info("Canceling storage setup");
                cancellationTokenSource.Cancel();
            }

            // Going back returns every configured camera to the unassigned list and clears its
            // ShareToInstall, so the next visit starts without assignments.
            RemoveAllNetworkShares();
            return true;
        }

        private async Task ApplyConfigurationResultAsync(ConfigurationResult configurationResult)
        {
            this.storedConfigurationResult = configurationResult;

            // A new source is made on each apply; an earlier source is not cancelled here.
            cancellationTokenSource = new CancellationTokenSource();
            IsWorking = true;
            // Both lists are emptied so a repeated apply rebuilds them from the new configuration.
            NetworkShareCameras.Clear();
            ConfiguredNetworkShareCameras.Clear();
            NotifyAllPropertiesChanged();

            // For example, 5 added cameras with 2 from other sites leave 3 to pass to the service.
            var cameras = new List<WizardCamera>(storedConfigurationResult.AddedCameras.Where(c => !c.IsAddedFromOtherSite));
            Log.Info("{0} cameras selected.", cameras.Count());

            // With nothing to set up, the page is marked skipped without calling the service.
            if (!cameras.Any())
            {
                IsWorking = false;
                IsSkipped = true;
                return;
            }

            IsSkipped = false;
            try
            {
                // A cancellation during retrieval surfaces as OperationCanceledException, which is
                // logged below and not rethrown.
                var wizardCameras = await storageSetupService.RetrieveAndDetermineStorageSetupAsync(cameras, cancellationTokenSource.Token);
                ApplyStorageSetupInfo(wizardCameras, cancellationTokenSource.Token);
                IsWorking = false;
            }
            catch (OperationCanceledException)
            {
                Log.Info("Retrieval of storage setup canceled");
            }
        }

        private void ApplyStorageSetupInfo(IEnumerable<WizardCamera> wizardCameras, CancellationToken token)
        {
            // Only cameras flagged CameraNeedsNas are shown; a view model that already carries
            // NetworkShareInfo goes straight to the configured list.
            var networkShareCameras = wizardCameras.Where(camera => camera.CameraNeedsNas);
            foreach (var wizardCamera in networkShareCameras)
            {
                var storageCameraViewModel = storageCameraProvider(wizardCamera);
                if (storageCameraViewModel.NetworkShareInfo != null)
                {
                    ConfiguredNetworkShareCameras.Add(storageCameraViewModel);
                }
                else
                {
                    NetworkShareCameras.Add(storageCameraViewModel);
                }
            }

            this.PreselectItems();

            // Checked after the lists are filled so a page already left does not trigger automatic
            // navigation.
            token.ThrowIfCancellationRequested();
            // When no camera needs storage the page skips itself and moves the wizard forward.
            if (!this.ContainsNetworkSharecameras)
            {
                IsSkipped = true;
                navigateToNextPageAction();
            }
        }

        private void NetworkShareCamerasOnSelectionChanged(object sender, SelectionStateChangedEventArgs selectionStateChangedEventArgs)
        {
            var item = selectionStateChangedEventArgs.SelectableItem as IWizardStorageCameraViewModel;
            if (item == null)
            {
                return;
            }

            // FindWizardCamera tells entries apart by serial number plus VideoSourceIndex, so one
            // serial can appear several times; selecting one entry gives all entries with that
            // serial the same state, keeping a device's sources together.
            foreach (var camera in this.NetworkShareCameras.Where(camera => camera.Camera.SerialNumber == item.Camera.SerialNumber))
            {
                camera.IsSelected = item.IsSelected;
            }

            this.NotifyAllPropertiesChanged();
        }

        private void ConnectNetworkShare()
        {
            Log.Info("ControlEvent - Open network share discovery dialog");
            // A snapshot is taken because cameras are later removed from NetworkShareCameras.
            var cameras = NetworkShareCameras.SelectedItems.ToList();
            var dialogViewModel = addNetworkShareWizardProvider(cameras);
            var result = viewService.ShowDialog<AddNetworkShareWizardDialog>(this, dialogViewModel);
            if (result == true)
            {
                var camerasToMove = new List<IWizardStorageCameraViewModel>();
                foreach (var camera in cameras)
                {
                    // The dialog writes its result onto each camera; only those with
                    // NetworkShareInfo afterwards are moved, the rest stay unassigned and
                    // selected.
                    dialogViewModel.UpdateWizardCamera(camera);

                    if (camera.NetworkShareInfo != null)
                    {
                        camerasToMove.Add(camera);
                    }
                }

                foreach (var camera in camerasToMove)
                {
                    this.NetworkShareCameras.Remove(camera);
                    this.ConfiguredNetworkShareCameras.Add(camera);
                }

                // Passes the serial numbers that now have a share back to the dialog view model.
                dialogViewModel.UpdateExistingNasCameras(camerasToMove.Select(camera => camera.Camera.SerialNumber).ToList());

                // Preselection runs again over the remaining unassigned cameras; it only selects,
                // it never deselects.
                this.PreselectItems();
                this.NotifyAllPropertiesChanged();
            }
            else
            {
                Log.Info("ControlEvent - Cancel in network share discovery dialog");
            }
        }

        private void RemoveNetworkShare(string path)
        {
            Log.Info("ControlEvent - Removing the network share {0} assignment from cameras", path);
            // Every configured camera using this path is returned to the unassigned list.
            var camerasWithNas = ConfiguredNetworkShareCameras.Where(camera => camera.NetworkSharePath == path).ToList();
            RemoveConfiguredCamerasFromNetworkShare(camerasWithNas);
            this.NotifyAllPropertiesChanged();
        }

        private void RemoveConfiguredCamerasFromNetworkShare(IEnumerable<IWizardStorageCameraViewModel> cameras)
        {
            // Iterating a copy allows removing from ConfiguredNetworkShareCameras while
            // RemoveAllNetworkShares passes that very collection in.
            foreach (var camera in cameras.ToList())
            {
                FindWizardCamera(camera).ShareToInstall = null;
                NetworkShareCameras.Add(camera);
                ConfiguredNetworkShareCameras.Remove(camera);
            }
        }

        private WizardCamera FindWizardCamera(IWizardStorageCameraViewModel wizardStorageCameraViewModel)
        {
            // Matches on both serial number and VideoSourceIndex, so each source of a multi-source
            // device maps to its own WizardCamera.
            return storedConfigurationResult.AddedCameras.FirstOrDefault(
                c => c.SerialNumber == wizardStorageCameraViewModel.Camera.SerialNumber &&
                    c.VideoSourceIndex == wizardStorageCameraViewModel.Camera.VideoSourceIndex);
        }

        private void RemoveAllNetworkShares()
        {
            RemoveConfiguredCamerasFromNetworkShare(ConfiguredNetworkShareCameras);
        }

        private bool CanConnectNetworkShare()
        {
            // The connect command is enabled only while at least one unassigned camera is
            // selected.
            return NetworkShareCameras.SelectedItems.Any();
        }

        private void PreselectItems()
        {
            int count = 0;
            // Whole serial-number groups are selected in list order, stopping at the first group
            // that would pass 16: groups of 4, 8 and 6 select the first two (12), then 12 + 6 = 18
            // ends the loop, and later groups are not tried.
            foreach (var itemGroup in NetworkShareCameras.GroupBy(item => item.Camera.SerialNumber))
            {
                int itemCount = itemGroup.Count();
                if (count + itemCount > MaxPreselectedCameras)
                {
                    return;
                }

                count += itemCount;

                foreach (var item in itemGroup)
                {
                    item.IsSelected = true;
                }
            }
        }
    }
}
