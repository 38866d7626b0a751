/*
 * View model for an SD card slot that has no camera assigned. It holds the slot's disk id and the
 * cameras that could be placed on it, and moves a chosen camera onto this disk through the
 * association manager.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    using System.Collections.Generic;

    using global::Telvonex.Core.Contracts;

    using global::Telvonex.UI.Mvvm;

    using global::CameraCompanion.Cameras;

    internal class EmptySDCardSlotViewModel
        : ViewModelBase,
        IEmptySDCardSlotViewModel
    {
        private readonly ICameraToDiskAssociationsManager cameraToDiskAssociationsManager;

        public EmptySDCardSlotViewModel(
            IEnumerable<ISwitchableCameraViewModel> addableCameras,
            string diskId,
            ICameraToDiskAssociationsManager cameraToDiskAssociationsManager)
        {
            Parameter.RequiresNotNull(addableCameras, nameof(addableCameras));
            // The disk id must be non-blank because AssociateCamera passes it straight to the
            // association manager as the target disk.
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

            this.AddableCameras = addableCameras;
            this.DiskId = diskId;
            this.cameraToDiskAssociationsManager = cameraToDiskAssociationsManager;
        }

        public bool IsInsertionAllowed
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set<bool>(value);
            }
        }

        public string DiskId { get; private set; }

        public IEnumerable<ISwitchableCameraViewModel> AddableCameras { get; private set; }

        /// <summary>
        /// Calls Disassociate before Associate, so any association the manager holds for the camera
        /// is cleared before the camera is tied to DiskId.
        /// </summary>
        public void AssociateCamera(CameraId newCameraId)
        {
            this.cameraToDiskAssociationsManager.Disassociate(newCameraId);
            this.cameraToDiskAssociationsManager.Associate(newCameraId, this.DiskId);
        }
    }
}
