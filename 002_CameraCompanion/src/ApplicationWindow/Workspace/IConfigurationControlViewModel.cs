using CameraCompanion.Components.Workspace;

namespace CameraCompanion.ApplicationWindow.Workspace
{
    /// <summary>
    /// The configuration workspace, one of the workspaces the navigation shows.
    /// </summary>
    internal interface IConfigurationControlViewModel : IWorkspace
    {
    }
}
