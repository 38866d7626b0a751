using CameraCompanion.Components.Workspace;

namespace CameraCompanion.LiveView
{
    /// <summary>
    /// The live view workspace, one of the workspaces the navigation shows.
    /// </summary>
    internal interface ILiveViewControlViewModel : IWorkspace
    {
    }
}
