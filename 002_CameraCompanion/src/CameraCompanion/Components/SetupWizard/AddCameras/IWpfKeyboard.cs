using System.Windows;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for class that is capable of manipulating the focus on a WPF Keyboard
    /// </summary>
    public interface IWpfKeyboard
    {
        /// <summary>
        /// Clears the focus.
        /// </summary>
        void ClearFocus();
    }
}
