using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for the view model that controls the Add Camera page.
    /// </summary>
    public interface IAddCamerasControlViewModel : IWizardPage
    {
        /// <summary>
        /// Gets the cameras.
        /// </summary>
        ICameraCollection Cameras { get; }

        /// <summary>
        /// Gets the show troubleshooting command.
        /// </summary>
        ICommand ShowTroubleshootingCommand { get; }

        /// <summary>
        /// Gets the search discovered cameras command.
        /// </summary>
        ICommand SearchCamerasCommand { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets a value indicating whether this instance can refresh.
        /// </summary>
        bool CanRefresh { get; }

        /// <summary>
        /// Gets the progress visibility.
        /// </summary>
        Visibility ProgressVisibility { get; }

        /// <summary>
        /// Gets the static interface warning visibility.
        /// </summary>
        Visibility StaticInterfaceWarningVisibility { get; }
    }
}
