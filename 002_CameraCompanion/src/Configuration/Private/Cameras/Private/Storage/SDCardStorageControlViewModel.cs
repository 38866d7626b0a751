/*
 * Builds the SD card part of a camera's storage dialog from the device's current card-to-camera
 * map and keeps the user's choices in the camera-to-disk association manager. The constructor
 * first refills that manager from the parameters in RestoreAssociations. It then creates one card
 * view model per card, in ordinal DiskId order, passing each card the device's cameras and the
 * cameras the manager already ties to that card. After that, GetSDCardStorageConfigurations,
 * IsConfigurationOk and CheckSdCardFormatWarning all read the manager. The manager's
 * AssociationsChanged event re-raises IsConfigurationOk until OnUnloaded unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Components.SetupWizard.ReadyToInstall;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// The SD card part of the storage dialog: the SD cards of the camera's device, each with the cameras of the device
    /// that record to it. The camera-to-card choices start as the cameras record now; a camera of the dialog that records
    /// to none goes to the first card.
    /// </summary>
    internal class SDCardStorageControlViewModel : ViewModelBase, ISDCardStorageControlViewModel
    {
        private readonly Camera camera;
        /// <summary>
        /// The device's SD cards with the cameras recording to each when the dialog opened. After
        /// the constructor only the keys are read; the camera lists reach the cards through the
        /// association manager instead.
        /// </summary>
        private readonly IDictionary<StorageConfiguration, IList<Camera>> sdCardConfigurations;
        /// <summary>
        /// Holds the camera-to-disk choices. RestoreAssociations clears and refills it, so any
        /// choices it held before this view model was built are dropped.
        /// </summary>
        private readonly ICameraToDiskAssociationsManager cameraToDiskAssociationsManager;
        private readonly ISdCardFormatWarningHelper sdCardFormatWarningHelper;
        private readonly IViewService viewService;

        public SDCardStorageControlViewModel(
            SDCardStorageViewModelParameters parameters,
            ICameraService cameraService,
            ICameraToDiskAssociationsManager cameraToDiskAssociationsManager,
            ISdCardFormatWarningHelper sdCardFormatWarningHelper,
            IViewService viewService,
            Func<SDCardViewModelParameters, ISDCardControlViewModel> sdCardProvider)
        {
            Parameter.RequiresNotNull(parameters);

            camera = parameters.Camera;
            sdCardConfigurations = parameters.SDCardStorageConfigurations;
            this.cameraToDiskAssociationsManager = cameraToDiskAssociationsManager;
            this.sdCardFormatWarningHelper = sdCardFormatWarningHelper;
            this.viewService = viewService;

            // The device's cameras are those with the dialog camera's serial number. The dialog
            // camera is added when the service's list lacks its id, so the cards can always offer
            // it.
            var camerasSameSerial = cameraService.Cameras.Where(c => c.SerialNumber == camera.SerialNumber).ToList();
            if (!camerasSameSerial.Any(c => c.Id == camera.Id))
            {
                camerasSameSerial.Add(camera);
            }

            // Must run before the cards are built, because each card's associated cameras are read
            // back from the manager below.
            RestoreAssociations();

            // Sorted ordinally by DiskId, the same order RestoreAssociations uses to pick the
            // first card, so the card shown as number 1 is the one the dialog camera defaults to.
            var cards = sdCardConfigurations.Keys.OrderBy(configuration => configuration.DiskId, StringComparer.Ordinal).ToList();
            SDCards = new ObservableCollection<ISDCardControlViewModel>(cards.Select((configuration, index) =>
            {
                // Reads the manager, not sdCardConfigurations, so the default association made for
                // the dialog camera shows on its card.
                var associatedIds = cameraToDiskAssociationsManager.GetAssociatedCameraIds(configuration.DiskId);
                // isSingleCard is true only when the device has exactly one card. The display name
                // is 1-based: with two cards, indexes 0 and 1 give names formatted with 1 and 2.
                return sdCardProvider(new SDCardViewModelParameters(
                    configuration,
                    camerasSameSerial,
                    camerasSameSerial.Where(c => associatedIds.Contains(c.Id)).ToList(),
                    cards.Count == 1,
                    Resources.StorageDialogViewModel_DiskName.FormatUI(index + 1),
                    parameters.TroubleshootingCommand));
            }));

            // Subscribed after the initial associations, so building the view model raises no
            // IsConfigurationOk change. It is removed again in OnUnloaded.
            cameraToDiskAssociationsManager.AssociationsChanged += HandleAssociationsChanged;
        }

        public ObservableCollection<ISDCardControlViewModel> SDCards { get; private set; }

        public bool IsConfigurationOk
        {
            get
            {
                // Needs at least one card with a camera on it, so with every camera taken off all
                // cards the result is false even when no card is unusable.
                var chosen = GetSDCardStorageConfigurations().Keys.ToList();
                return chosen.Any() && chosen.All(IsUsable);
            }
        }

        public IDictionary<StorageConfiguration, IReadOnlyCollection<CameraId>> GetSDCardStorageConfigurations()
        {
            var result = new Dictionary<StorageConfiguration, IReadOnlyCollection<CameraId>>();
            // Walks every card but keeps only cards with at least one associated camera, so a card
            // nobody records to is left out. With no cards the result is empty.
            foreach (var configuration in sdCardConfigurations.Keys)
            {
                var cameraIds = cameraToDiskAssociationsManager.GetAssociatedCameraIds(configuration.DiskId);
                if (cameraIds.Any())
                {
                    result.Add(configuration, cameraIds);
                }
            }

            return result;
        }

        public bool CheckSdCardFormatWarning()
        {
            // Only cards that will be recorded to count. Of those, a card needs the warning when
            // the helper says it will be formatted and it is not empty, so formatting an empty
            // card asks nothing.
            var toFormat = GetSDCardStorageConfigurations().Keys
                .Where(configuration => sdCardFormatWarningHelper.ShouldDisplayFormatWarning(configuration.Disk)
                                        && !sdCardFormatWarningHelper.IsSdCardEmpty(configuration.Disk))
                .ToList();
            // No data would be lost, so the dialog may go on without asking.
            if (!toFormat.Any())
            {
                return true;
            }

            Log.Info("The SD cards {0} of camera {1} will be formatted", string.Join(", ", toFormat.Select(c => c.DiskId)), camera);
            // True only when the user clicks OK; Cancel, or closing the box, means the dialog
            // should not go on.
            return viewService.ShowMessageBox(
                       this,
                       Resources.StorageDialogViewModel_FormattingSdCard,
                       Resources.StorageDialogViewModel_FormattingSdCardTitle,
                       MessageBoxButton.OKCancel,
                       MessageBoxImage.Warning) == MessageBoxResult.OK;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Unsubscribes so the manager holds no reference to this view model after it unloads.
            cameraToDiskAssociationsManager.AssociationsChanged -= HandleAssociationsChanged;
        }

        /// <summary>
        /// An SD card the camera records to as it is (mounted, ext4, with room), or one the program makes ready (formats and
        /// mounts).
        /// </summary>
        private static bool IsUsable(StorageConfiguration configuration)
        {
            var disk = configuration.Disk;
            // A missing, locked or read-only disk is refused before the repair check is made.
            if (disk == null || disk.IsDiskLocked || disk.IsDiskReadOnly)
            {
                return false;
            }

            // && binds tighter than ||, so the card is usable if it can be repaired automatically,
            // or if it is both mounted and ext4.
            return configuration.CanBeRepairedAutomatically()
                   || disk.Status == DiskConnectionStatus.Mounted && disk.FileSystem == DiskFileSystem.Ext4;
        }

        private void RestoreAssociations()
        {
            // Cleared first, so the manager reflects only this device's cards as they are now.
            cameraToDiskAssociationsManager.Clear();
            foreach (var configuration in sdCardConfigurations)
            {
                foreach (var associated in configuration.Value)
                {
                    cameraToDiskAssociationsManager.Associate(associated.Id, configuration.Key.DiskId);
                }
            }

            // If the dialog camera records to no card, it defaults to the first card in ordinal
            // DiskId order. With no cards nothing is associated, and IsConfigurationOk stays
            // false.
            var first = sdCardConfigurations.Keys.OrderBy(configuration => configuration.DiskId, StringComparer.Ordinal).FirstOrDefault();
            if (first != null && !cameraToDiskAssociationsManager.IsCameraAssociated(camera.Id))
            {
                cameraToDiskAssociationsManager.Associate(camera.Id, first.DiskId);
            }
        }

        private void HandleAssociationsChanged(object sender, EventArgs e)
        {
            // Any change of association may change which cards are chosen, so the view is told to
            // re-read IsConfigurationOk.
            OnPropertiesChanged(() => IsConfigurationOk);
        }
    }
}
