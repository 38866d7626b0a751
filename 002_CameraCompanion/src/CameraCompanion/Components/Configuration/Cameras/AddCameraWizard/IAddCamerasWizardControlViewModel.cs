using Common.Help;
using CameraCompanion.Components.SetupWizard;

namespace CameraCompanion.Components.Configuration.Cameras.AddCameraWizard
{
    /// <summary>
    /// Holds data about an add camera wizard control.
    /// </summary>
    public interface IAddCamerasWizardControlViewModel : IConfigurationItem, IWizardViewModelBase
    {
        /// <summary>
        /// Gets or sets whether this wizard page is loaded or not.
        /// </summary>
        bool IsUnloaded { get; set; }

        /// <summary>
        /// Gets whether any camera was successfully added or not.
        /// </summary>
        bool IsAnyCameraSuccessfullyAdded { get; }
        
        /// <summary>
        /// Gets the text on the next button.
        /// </summary>
        string NextButtonText { get; }
    }
}
