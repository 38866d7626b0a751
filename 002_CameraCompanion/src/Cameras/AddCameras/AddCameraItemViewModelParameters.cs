using Telvonex.Core.Contracts;
using CameraCompanion.Components.SetupWizard.AddCameras.OtherSites;
using CameraCompanion.Devices.DeviceConnection;
using System;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Enscapsulates the arguments needed to add a camera to list of cameras in add camera dialog.
    /// </summary>
    public class AddCameraItemViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddCameraItemViewModelParameters"/> class.
        /// </summary>
        public AddCameraItemViewModelParameters(
            Func<CameraItemViewModelParameters, bool> appendCameraItem,
            Func<PasswordItemViewModelParameters, bool> appendPasswordItem,
            Func<InvalidItemViewModelParameters, bool> appendInvalidItem,
            Action<DeviceConnectionInfo, InternetCameraInfo> appendDiscoveredItem)
        {
            // Every delegate is required, so a holder of this object can invoke any of them
            // without a null check.
            Parameter.RequiresNotNull(appendCameraItem);
            Parameter.RequiresNotNull(appendPasswordItem);
            Parameter.RequiresNotNull(appendInvalidItem);
            Parameter.RequiresNotNull(appendDiscoveredItem);

            this.AppendCameraItem = appendCameraItem;
            this.AppendPasswordItem = appendPasswordItem;
            this.AppendInvalidItem = appendInvalidItem;
            this.AppendDiscoveredItem = appendDiscoveredItem;
        }

        /// <summary>
        /// Delegate used for appending an item to the model.
        /// </summary>
        public Func<CameraItemViewModelParameters, bool> AppendCameraItem
        {
            get;
            // The setters are private, so each delegate stays fixed after construction.
            private set;
        }

        /// <summary>
        /// Delegate used for appending a password item to the model.
        /// </summary>
        public Func<PasswordItemViewModelParameters, bool> AppendPasswordItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Delegate used for appending an invalid item to the model.
        /// </summary>
        public Func<InvalidItemViewModelParameters, bool> AppendInvalidItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Delegate used for appending an discovered item to the model.
        /// </summary>
        public Action<DeviceConnectionInfo, InternetCameraInfo> AppendDiscoveredItem
        {
            get;
            private set;
        }
    }
}
