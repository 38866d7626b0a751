/*
 * Drives the panel for one SD card disk. It holds a list of slots, one per camera associated with
 * the disk, plus an empty slot while fewer than two slots are filled, together with status, size
 * and visibility values for the disk. On load the slots are built from the cameras handed in
 * through the parameters, ordered by video source index, and the view model then follows the
 * association manager's AssociationsChanged event. Each change is reconciled in place: slots of
 * cameras that left the disk are replaced, at the same position, by cameras that joined it, and
 * leftover newcomers take the empty slot.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.Core;
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Properties;

    internal class SDCardControlViewModel : ViewModelBase, ISDCardControlViewModel
    {
        /// <summary>
        /// StorageSize divides Disk.TotalSize by this value before formatting; a TotalSize of
        /// 64000000 gives 64.
        /// </summary>
        private const int GigabyteDivider = 1000000;
        /// <summary>
        /// Below this count an empty slot is offered, and above it HasMoreThanTwoCameras turns
        /// true.
        /// </summary>
        private const int AvailableSDCardSlots = 2;
        private readonly StorageConfiguration sdCardConfiguration;
        private readonly IEnumerable<Camera> camerasSameSerial;
        private readonly IEnumerable<Camera> associatedCameras;
        private readonly ICameraToDiskAssociationsManager cameraToDiskAssociationsManager;
        private readonly bool isSingleCard;
        private readonly Func<string, RelayCommand, ISwitchableCameraViewModel> switchableProvider;
        private readonly Func<Camera, IEnumerable<Camera>, ISDCardCameraViewModel> sdCameraProvider;

        public SDCardControlViewModel(
            SDCardViewModelParameters parameters,
            ICameraToDiskAssociationsManager cameraToDiskAssociationsManager,
            Func<string, RelayCommand, ISwitchableCameraViewModel> switchableProvider,
            Func<Camera, IEnumerable<Camera>, ISDCardCameraViewModel> sdCameraProvider)
        {
            Parameter.RequiresNotNull(parameters);

            this.cameraToDiskAssociationsManager = cameraToDiskAssociationsManager;
            this.switchableProvider = switchableProvider;
            this.sdCameraProvider = sdCameraProvider;
            this.sdCardConfiguration = parameters.SDCardConfiguration;
            this.camerasSameSerial = parameters.CamerasSameSerial;
            this.associatedCameras = parameters.AssociatedCameras;
            this.isSingleCard = parameters.IsSingleCard;
            this.DiskName = parameters.DiskDisplayName;
            this.TroubleshootingCommand = parameters.TroubleshootingCommand;
            this.SDCardSlots = new ObservableCollection<ISDCardSlot>();
        }

        public ICommand TroubleshootingCommand { get; private set; }

        public ObservableCollection<ISDCardSlot> SDCardSlots { get; private set; }

        public StorageConfiguration StorageConfiguration => this.sdCardConfiguration;

        /// <summary>
        /// Any text other than the OK status, including the not-available text, is shown as a link.
        /// </summary>
        public bool ShowStatusAsLink => this.StatusText != CameraCompanion.Properties.Resources.StorageDialogViewModel_DiskStatusOk;

        public bool HasMoreThanTwoCameras => this.SDCardSlots.Count > AvailableSDCardSlots;

        public string DiskName
        {
            get
            {
                return this.Get<string>();
            }

            private set
            {
                this.Set(value);
            }
        }

        public string StatusText
        {
            get
            {
                // Without a configuration or a disk, the not-available text is shown.
                if (this.StorageConfiguration != null && this.StorageConfiguration.Disk != null)
                {
                    return StorageStatusTextConverter.GetStatusText(this.StorageConfiguration.Disk);
                }
                
                return CameraCompanion.Properties.Resources.StorageDialogViewModel_StatusDiskNotAvailable;
            }
        }

        public string StorageSize
        {
            get
            {
                // The size is only given for an available disk, which matches the condition in
                // SizeVisibility below.
                if (this.StorageConfiguration != null && this.StorageConfiguration.Disk != null && this.StorageConfiguration.Disk.Status == Telvonex.Vapix.Disks.DiskConnectionStatus.Available)
                {
                    return Resources.StorageDialog_StorageSizeGB.FormatUI(this.StorageConfiguration.Disk.TotalSize / GigabyteDivider);
                }

                return string.Empty;
            }
        }

        public Visibility SizeVisibility
        {
            get
            {
                if (this.StorageConfiguration != null && this.StorageConfiguration.Disk != null && this.StorageConfiguration.Disk.Status == Telvonex.Vapix.Disks.DiskConnectionStatus.Available)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility SDCardSlotsVisibility
        {
            get
            {
                // Slots are shown only for a multi-card setup whose configuration reports that it
                // can be repaired automatically.
                if (!this.isSingleCard && this.StorageConfiguration.CanBeRepairedAutomatically())
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Slots are built before subscribing, so the handler always works on a populated list.
            this.AddSDCardSlots();

            this.cameraToDiskAssociationsManager.AssociationsChanged += this.HandleAssociationsChanged;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            this.cameraToDiskAssociationsManager.AssociationsChanged -= this.HandleAssociationsChanged;
        }

        private void AddSDCardSlots()
        {
            this.SDCardSlots.Clear();
            // Built from the cameras given at construction, not from the manager. Later changes
            // are applied by HandleAssociationsChanged.
            foreach (var camera in this.associatedCameras.OrderBy(c => c.VideoSourceIndex))
            {
                this.SDCardSlots.Add(this.sdCameraProvider(camera, this.camerasSameSerial));
            }

            this.AddEmptySlotIfNeeded();
            this.NotifyAllPropertiesChanged();
        }

        private IEnumerable<ISwitchableCameraViewModel> GetAvailableCameras()
        {
            // Offers cameras of the same serial that are not yet on this disk, and choosing one
            // associates it with this disk. The id list is fetched now, but the filter and the
            // view-model creation run each time the returned sequence is enumerated.
            var camerasForThisDisk = this.cameraToDiskAssociationsManager.GetAssociatedCameraIds(this.StorageConfiguration.DiskId);
            var camerasWithoutDiskAttached = this.camerasSameSerial.Where(camera => !camerasForThisDisk.Contains(camera.Id));

            return camerasWithoutDiskAttached.Select(
                camera => this.switchableProvider(camera.Name, new RelayCommand(() => this.cameraToDiskAssociationsManager.Associate(camera.Id, this.StorageConfiguration.DiskId))));
        }

        private void HandleAssociationsChanged(object sender, EventArgs e)
        {
            var associatedCameraIds = this.cameraToDiskAssociationsManager.GetAssociatedCameraIds(this.StorageConfiguration.DiskId);

            // Only concrete SDCardCameraViewModel slots are compared, and empty slots are left to
            // the steps below.
            var cameraSlots = this.SDCardSlots.OfType<SDCardCameraViewModel>().ToList();
            var slotsToRemove = cameraSlots.Where(slot => !associatedCameraIds.Contains(slot.CameraId)).ToList();
            var idsToAdd = associatedCameraIds.Where(cameraId => !cameraSlots.Contains(s => s.CameraId == cameraId)).ToList();

            // Cleanup SDCardSlots so it reflects the current assignment of cameras to disks.
            foreach (var slotToRemove in slotsToRemove)
            {
                // Each removed slot is refilled at the same index with the next pending camera, so
                // a swap keeps positions. For example, with slots [A, empty] and A switched with C
                // from another disk, A is removed at 0, C is inserted at 0, and the empty slot
                // stays. A pending id whose camera is not of this serial is not placed here and
                // remains pending.
                var creationIndex = this.SDCardSlots.IndexOf(slotToRemove);
                this.SDCardSlots.RemoveAt(creationIndex);

                if (idsToAdd.Any())
                {
                    if (this.camerasSameSerial.Any(c => c.Id == idsToAdd.First()))
                    {
                        var newCameraSlot = this.sdCameraProvider(this.camerasSameSerial.First(c => c.Id == idsToAdd.First()), this.camerasSameSerial);
                        this.SDCardSlots.Insert(creationIndex, newCameraSlot);
                        idsToAdd.RemoveAt(0);
                    }
                }
            }

            foreach (var id in idsToAdd)
            {
                // Remaining ids go into the first empty slot. Once no empty slot is left, further
                // ids get no slot in this loop.
                var emptySDCardSlot = this.SDCardSlots.FirstOrDefault(c => c is EmptySDCardSlotViewModel);
                var emptySlotPosition = this.SDCardSlots.IndexOf(emptySDCardSlot);
                if (emptySlotPosition >= 0)
                {
                    this.SDCardSlots.RemoveAt(emptySlotPosition);
                    this.SDCardSlots.Insert(emptySlotPosition, this.sdCameraProvider(this.camerasSameSerial.First(c => c.Id == id), this.camerasSameSerial));
                }
            }

            // Restores an empty slot if removals dropped the count below two.
            this.AddEmptySlotIfNeeded();
        }

        private void AddEmptySlotIfNeeded()
        {
            // At most one empty slot exists, and it is added only while fewer than two slots
            // exist. With exactly one camera slot, the panel shows that camera and one empty slot.
            if (this.SDCardSlots.Count < AvailableSDCardSlots)
            {
                if (this.SDCardSlots.Any(c => c is EmptySDCardSlotViewModel))
                {
                    return;
                }

                this.SDCardSlots.Add(new EmptySDCardSlotViewModel(
                    this.GetAvailableCameras(),
                    this.StorageConfiguration.DiskId,
                    this.cameraToDiskAssociationsManager));
            }
        }
    }
}
