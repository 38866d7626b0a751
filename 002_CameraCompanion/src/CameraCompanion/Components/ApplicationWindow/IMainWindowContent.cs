/*
 * Content for the main window; it is a help source and adds no members.
 */
using Common.Help;

namespace CameraCompanion.Components.ApplicationWindow
{
    public interface IMainWindowContent : IHelpSource
    {
    }
}
