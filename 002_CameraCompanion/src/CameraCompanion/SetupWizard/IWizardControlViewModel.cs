/*
 * Marks the setup wizard's view model as content for the main window.
 */
using CameraCompanion.Components.ApplicationWindow;

namespace CameraCompanion.SetupWizard
{
    internal interface IWizardControlViewModel : IMainWindowContent
    {
    }
}
