namespace CameraCompanion.Components.Workspace
{
    public interface IWorkspace
    {
    }
}
