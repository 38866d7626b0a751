/*
 * Single-instance workspace view model for recordings that also serves as a help source. It
 * exposes the selected camera name, the visibility of the play, pause, fast-forward and
 * slow-motion controls, and a command to save the selection control height. It also offers calls
 * to add, remove, update and reorder cameras.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.DependencyInjection;
using CameraCompanion.Components.Workspace;
using CameraCompanion.Cameras;
using Common.Help;

namespace CameraCompanion.Recordings
{
    [SingleInstance]
    internal interface IRecordingsControlViewModel : IWorkspace, IHelpSource
    {
        ICommand SaveSelectionControlHeightCommand { get; }
        string SelectedCameraName { get; }

        Visibility FastForwardVisibility { get; }
        Visibility SlowMotionVisibility { get; }
        Visibility PlayVisibility { get; }
        Visibility PauseVisibility { get; }

        void RemoveCameras(IEnumerable<Camera> cameras);
        void UpdateCameras(IList<Camera> cameras);
        void AddCameras(IEnumerable<Camera> cameras);
        void ReorderCameras(IEnumerable<Camera> cameras);
    }
}
