/*
 * Holds two required callbacks: one selects a camera and opens the storage dialog, and one repairs
 * a configuration error. Both are checked for null when constructed and are read-only afterwards.
 */
using System;

using Telvonex.Core.Contracts;

using JetBrains.Annotations;

namespace CameraCompanion.Components.Configuration.Cameras
{
    public class StatusViewModelParameters
    {
        public StatusViewModelParameters([NotNull]System.Action selectCameraAndOpenStorageDialogAction, [NotNull]System.Action repairConfigurationErrorAction)
        {
            selectCameraAndOpenStorageDialogAction.RequiresNotNull();
            repairConfigurationErrorAction.RequiresNotNull();

            SelectCameraAndOpenStorageDialogAction = selectCameraAndOpenStorageDialogAction;
            RepairConfigurationErrorAction = repairConfigurationErrorAction;
        }

        public System.Action SelectCameraAndOpenStorageDialogAction { get; private set; }
        public System.Action RepairConfigurationErrorAction { get; private set; }
    }
}
