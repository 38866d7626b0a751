namespace CameraCompanion.Configuration.Private.Cameras.Private.Status
{
    using System;
    using System.Windows.Input;

    using Telvonex.Core.Contracts;

    /// <summary>
    /// Class injected with all view model parameters.
    /// </summary>
    internal class StatusViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusViewModelParameters"/> class.
        /// </summary>
        /// <param name="selectCameraAndOpenStorageDialogCommad">The select camera and open storage dialog command.</param>
        public StatusViewModelParameters(ICommand selectCameraAndOpenStorageDialogCommad, Action repairConfigurationErrorAction)
        {
            // Both arguments must be non-null.
            Parameter.RequiresNotNull(selectCameraAndOpenStorageDialogCommad);
            Parameter.RequiresNotNull(repairConfigurationErrorAction);

            this.SelectCameraAndOpenStorageDialogCommad = selectCameraAndOpenStorageDialogCommad;
            this.RepairConfigurationErrorAction = repairConfigurationErrorAction;
        }

        /// <summary>
        /// Select the camera and open the storage dialog.
        /// </summary>
        public ICommand SelectCameraAndOpenStorageDialogCommad { get; private set; }

        /// <summary>
        /// Gets the repair configuration error action.
        /// </summary>
        public Action RepairConfigurationErrorAction { get; private set; }
    }
}
