using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for ViewModel that represents a device in camera discovery that cannot be added.
    /// </summary>
    public interface IInvalidItemViewModel : IItemViewModel
    {
        /// <summary>
        /// Gets the command that opens the device's web page.
        /// </summary>
        ICommand DisplayCameraPageCommand { get; }

        /// <summary>
        /// Gets the tool tip text telling why the device cannot be added.
        /// </summary>
        string ToolTipText { get; }

        /// <summary>
        /// Gets the title text.
        /// </summary>
        string TitleText { get; }

        /// <summary>
        /// Gets the address of the device, followed by the port when it is not the default one.
        /// </summary>
        string AddressAndNonDefaultPort { get; }
    }
}
