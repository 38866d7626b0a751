/*
 * Main window content that holds the current workspace and its navigation view model, and also
 * serves as a help source.
 */
using CameraCompanion.Components.ApplicationWindow;
using Common.Help;

namespace CameraCompanion.Components.Workspace
{
    public interface IWorkspaceContainerControlViewModel : IMainWindowContent, IHelpSource
    {
        IWorkspace CurrentWorkspace { get; set; }
        INavigationControlViewModel NavigationControlViewModel { get; set; }
    }
}
