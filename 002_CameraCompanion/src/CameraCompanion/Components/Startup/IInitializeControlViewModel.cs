/*
 * The startup view model, which is main window content and adds no members.
 */
using CameraCompanion.Components.ApplicationWindow;

namespace CameraCompanion.Components.Startup
{
    public interface IInitializeControlViewModel : IMainWindowContent
    {
    }
}
