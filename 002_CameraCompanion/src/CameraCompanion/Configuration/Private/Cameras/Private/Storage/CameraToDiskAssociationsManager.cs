/*
 * Keeps an in-memory map from each camera to one disk id and raises AssociationsChanged after
 * Associate, Disassociate and any Switch that actually swaps, so the SD card view models can
 * rebuild their slots. Each camera maps to at most one disk, while one disk can hold many cameras.
 * Lookups by camera use the dictionary indexer, so GetAssociatedDisk and Switch need the camera to
 * be associated first.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Telvonex.Core;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.DependencyInjection;

    using CameraCompanion.Cameras;

    /// <summary>
    /// Keeps track of explicit associations between camera and disk id set via the SD card panels in the camera selection dialog.
    /// Associations are not persistent and have to be restored in case the dialog has to be reopened.
    /// </summary>
    [SingleInstance]
    internal class CameraToDiskAssociationsManager : ICameraToDiskAssociationsManager
    {
        /// <summary>
        /// Keyed by camera; the value is the disk id, which Associate checks is not null or
        /// whitespace.
        /// </summary>
        private readonly IDictionary<CameraId, string> associations;

        public CameraToDiskAssociationsManager()
        {
            this.associations = new Dictionary<CameraId, string>();
        }

        public event EventHandler<EventArgs> AssociationsChanged;

        public void Associate(CameraId cameraId, string diskId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            // Overwrites any earlier disk for this camera, and the event is raised even when the
            // disk is unchanged.
            this.associations[cameraId] = diskId;
            this.OnAssociationsChanged();
        }

        public void Disassociate(CameraId cameraId)
        {
            // Removing a camera that has no association changes nothing, but the event is still
            // raised.
            this.associations.Remove(cameraId);
            this.OnAssociationsChanged();
        }

        public void Switch(CameraId cameraId1, CameraId cameraId2)
        {
            // Both cameras must be associated, or the indexer throws KeyNotFoundException. Two
            // cameras on the same disk leave the map unchanged and raise no event.
            var adapter1Disk = this.associations[cameraId1];
            var adapter2Disk = this.associations[cameraId2];
            if (adapter1Disk == adapter2Disk)
            {
                return;
            }

            this.associations[cameraId1] = adapter2Disk;
            this.associations[cameraId2] = adapter1Disk;
            this.OnAssociationsChanged();
        }

        public IReadOnlyCollection<CameraId> GetAssociatedCameraIds(string diskId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(diskId);
            // Returns a new list, so later changes to the map do not alter a result the caller
            // already holds.
            return this.associations.Where(kv => kv.Value == diskId).Select(kv => kv.Key).ToList();
        }

        public string GetAssociatedDisk(CameraId cameraId)
        {
            return this.associations[cameraId];
        }

        public IReadOnlyCollection<CameraId> GetCamerasAssociatedWithOtherDisk(CameraId cameraId)
        {
            if (this.IsCameraAssociated(cameraId))
            {
                // Compares every entry with this camera's disk. With A->D1, B->D2 and C->D1,
                // asking for A gives [B].
                return this.associations.Where(kv => kv.Value != this.associations[cameraId]).Select(kv => kv.Key).ToList();
            }

            return new List<CameraId>();
        }

        public bool IsCameraAssociated(CameraId id)
        {
            return this.associations.ContainsKey(id);
        }

        public void Clear()
        {
            // Empties the map without raising AssociationsChanged.
            this.associations.Clear();
        }

        protected virtual void OnAssociationsChanged()
        {
            this.AssociationsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
