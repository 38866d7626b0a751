/*
 * Gives the workspace a help identity through IHelpSource and adds no members.
 */
using Common.Help;

namespace CameraCompanion.Components.Workspace
{
    public interface IWorkspace : IHelpSource
    {
    }
}
