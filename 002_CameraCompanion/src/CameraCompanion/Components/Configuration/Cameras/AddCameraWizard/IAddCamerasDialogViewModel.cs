using System.ComponentModel;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.AddCameraWizard
{
    /// <summary>
    /// The view model for the add cameras dialog.
    /// </summary>
    public interface IAddCamerasDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets whether any camera was successfully added or not.
        /// </summary>
        bool IsAnyCameraSuccessfullyAdded { get; }
        /// <summary>
        /// Gets the view model for the add cameras wizard control.
        /// </summary>
        IAddCamerasWizardControlViewModel AddCamerasWizardControlViewModel { get; }
    }
}
