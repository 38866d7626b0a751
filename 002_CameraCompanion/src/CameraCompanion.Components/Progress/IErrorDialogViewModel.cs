using System.Collections.Generic;
using System.Windows;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;

namespace CameraCompanion.Components.Progress
{
    /// <summary>
    /// Defines error dialog view model.
    /// </summary>
    public interface IErrorDialogViewModel : IExtendedDialogViewModelBase
    {
        /// <summary>
        /// Gets the cameras with error.
        /// </summary>
        IEnumerable<Camera> CamerasWithError { get; }

        /// <summary>
        /// Gets the all cameras failed visibility.
        /// </summary>
        Visibility AllCamerasFailedVisibility { get; }

        /// <summary>
        /// Gets the warning text to be displayed on dialog.
        /// </summary>
        string WarningText { get; }
    }
}
