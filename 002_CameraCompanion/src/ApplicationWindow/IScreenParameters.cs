/*
 * Bounds of the virtual screen that MainWindowViewModel checks a saved window position against.
 */
namespace CameraCompanion.Components.ApplicationWindow
{
    public interface IScreenParameters
    {
        double VirtualScreenLeft { get; }
        double VirtualScreenTop { get; }
        double VirtualScreenHeight { get; }
        double VirtualScreenWidth { get; }
    }
}
