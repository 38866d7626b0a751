/*
 * Reports whether each of the live view, recordings and configuration workspaces can be accessed.
 */
namespace CameraCompanion.Components.Workspace
{
    public interface IWorkspaceAccessService
    {
        bool CanAccessLiveView { get; }
        bool CanAccessRecordings { get; }
        bool CanAccessConfiguration { get; }
    }
}
