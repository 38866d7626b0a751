/*
 * Navigation contract over the live view, recordings and configuration workspaces. It has a
 * command to show each one, flags for which is showing, overall navigation visibility, and a
 * method to set the warning count.
 */
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Components.Workspace
{
    public interface INavigationControlViewModel
    {
        IWorkspace LiveView { get; }
        IWorkspace Recordings { get; }
        IWorkspace Configuration { get; }

        ICommand ShowConfigurationCommand { get; }
        ICommand ShowLiveViewCommand { get; }
        ICommand ShowRecordingsCommand { get; }

        bool IsLiveViewWorkspaceShowing { get; }
        bool IsRecordingsWorkspaceShowing { get; }
        bool IsConfigurationWorkspaceShowing { get; }

        Visibility WorkspaceNavigationVisibility { get; }

        void SetWarningCount(int numberOfWarnings);
    }
}
