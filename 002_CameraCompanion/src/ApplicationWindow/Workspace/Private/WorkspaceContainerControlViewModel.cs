/*
 * Holds the workspace currently shown and the navigation view model, and reports the current
 * workspace's help id. The constructor passes the container itself to a factory, so the navigation
 * view model it builds can reach back into this container.
 */
using System;
using Telvonex.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.ApplicationWindow.Workspace.Private
{
    internal class WorkspaceContainerControlViewModel : ViewModelBase, IWorkspaceContainerControlViewModel
    {
        public WorkspaceContainerControlViewModel(Func<IWorkspaceContainerControlViewModel, INavigationControlViewModel> provider)
        {
            // The factory receives this object before the constructor finishes, while
            // CurrentWorkspace has not been assigned yet.
            this.NavigationControlViewModel = provider(this);
        }

        public IWorkspace CurrentWorkspace
        {
            get { return Get<IWorkspace>(); }
            set { Set(value); }
        }

        public INavigationControlViewModel NavigationControlViewModel
        {
            get { return Get<INavigationControlViewModel>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Gets help ID of current workspace.
        /// </summary>
        public HelpId HelpId
        {
            // Dereferences CurrentWorkspace directly, so a workspace must be set before the help
            // id is read.
            get { return CurrentWorkspace.HelpId; }
        }
    }
}
