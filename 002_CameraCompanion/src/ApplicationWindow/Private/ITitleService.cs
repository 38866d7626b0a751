/*
 * Supplies a read-only title string for the application window.
 */
namespace CameraCompanion.ApplicationWindow.Private
{
    internal interface ITitleService
    {
        string Title { get; }
    }
}
