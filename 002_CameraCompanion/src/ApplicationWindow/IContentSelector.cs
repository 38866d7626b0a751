/*
 * Supplies the main window's first content and a switch to sign-in.
 */
namespace CameraCompanion.Components.ApplicationWindow
{
    public interface IContentSelector
    {
        IMainWindowContent InitialContent { get; }

        void ShowLogIn();        
    }
}
