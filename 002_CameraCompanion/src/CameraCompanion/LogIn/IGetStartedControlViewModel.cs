/*
 * Marks the get-started view model as content for the main window.
 */
using CameraCompanion.Components.ApplicationWindow;

namespace CameraCompanion.LogIn
{
    internal interface IGetStartedControlViewModel : IMainWindowContent
    {
    }
}
