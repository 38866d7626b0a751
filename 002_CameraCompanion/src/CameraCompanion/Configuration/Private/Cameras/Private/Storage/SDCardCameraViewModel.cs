/*
 * Represents one camera shown in a card's slot and offers, as switchable entries, the cameras with
 * the same serial that sit on another disk. On load it builds that list and subscribes to the
 * association manager, and it rebuilds the list on every change until unload removes the handler.
 * Choosing an entry swaps disks between this camera and the chosen one through the manager.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Telvonex.Core;
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;

    using CameraCompanion.Cameras;

    internal class SDCardCameraViewModel : ViewModelBase, ISDCardCameraViewModel
    {
        private readonly Camera camera;
        private readonly IEnumerable<Camera> camerasSameSerial;
        private readonly ICameraToDiskAssociationsManager cameraToDiskAssociationsManager;
        private readonly Func<string, RelayCommand, ISwitchableCameraViewModel> switchableProvider;

        public SDCardCameraViewModel(
            Camera camera,
            IEnumerable<Camera> camerasSameSerial,
            ICameraToDiskAssociationsManager cameraToDiskAssociationsManager,
            Func<string, RelayCommand, ISwitchableCameraViewModel> switchableProvider)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(camerasSameSerial);
            // At least one camera with the same serial is required.
            Parameter.Requires(camerasSameSerial.Any());

            this.camera = camera;
            this.camerasSameSerial = camerasSameSerial;
            this.cameraToDiskAssociationsManager = cameraToDiskAssociationsManager;
            this.switchableProvider = switchableProvider;
            this.SwitchableCameras = new ObservableCollection<ISwitchableCameraViewModel>();
            // The camera must already be associated, or GetAssociatedDisk throws. The disk id is
            // read once here and is not refreshed by later changes.
            this.DiskId = cameraToDiskAssociationsManager.GetAssociatedDisk(camera.Id);
        }

        public string CameraName => this.camera.Name;

        public ObservableCollection<ISwitchableCameraViewModel> SwitchableCameras { get; private set; }

        public bool HasSwitchableCameras => this.SwitchableCameras.Any();

        public CameraId CameraId => this.camera.Id;

        public string DiskId { get; private set; }

        public bool IsInsertionAllowed
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Goes through Switch, so both cameras need an association, and the swap is skipped when
        /// they share a disk.
        /// </summary>
        public void AssociateCamera(CameraId newCameraId)
        {
            this.cameraToDiskAssociationsManager.Switch(this.CameraId, newCameraId);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            this.AddSwitchableCameras();

            // Subscribed after the first build so the list exists before any change arrives.
            // OnUnloaded detaches the same handler, so the manager stops calling into an unloaded
            // view model.
            this.cameraToDiskAssociationsManager.AssociationsChanged += this.HandleAssociationsChanged;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            this.cameraToDiskAssociationsManager.AssociationsChanged -= this.HandleAssociationsChanged;
        }

        private void HandleAssociationsChanged(object sender, EventArgs e)
        {
            this.AddSwitchableCameras();
        }

        private void AddSwitchableCameras()
        {
            // A camera with no association gets an empty list here, which leaves SwitchableCameras
            // empty.
            var cameraIdsOnOtherDisks = this.cameraToDiskAssociationsManager.GetCamerasAssociatedWithOtherDisk(this.camera.Id);
            this.SwitchableCameras.Clear();
            // Only cameras of the same serial are offered, ordered by name. The lambda captures
            // each loop camera, so every command switches with its own camera.
            foreach (var switchableCamera in this.camerasSameSerial.Where(cam => cameraIdsOnOtherDisks.Contains(cam.Id)).OrderBy(cam => cam.Name))
            {
                var switchableCameraViewModel = this.switchableProvider(
                        switchableCamera.Name,
                        new RelayCommand(() => this.cameraToDiskAssociationsManager.Switch(this.camera.Id, switchableCamera.Id)));
                this.SwitchableCameras.Add(switchableCameraViewModel);
            }

            // Raised for all properties so that bindings such as HasSwitchableCameras pick up the
            // rebuilt list.
            this.NotifyAllPropertiesChanged();
        }
    }
}
