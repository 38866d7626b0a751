/*
 * Window content that hosts workspaces: it holds the current workspace, a navigation view model
 * built around itself, and the site-switching fly-out. While it is CurrentContent,
 * MainWindowViewModel reports IsShowingWorkspaces as true, and help requests read the help id
 * through this object.
 */
using System;
using Telvonex.UI.Mvvm;
using CameraCompanion.Components.ApplicationWindow;
using CameraCompanion.Sites.SwitchToSite;
using Common.Help;

namespace CameraCompanion.Components.Workspace
{
    internal class WorkspaceContainerControlViewModel : ViewModelBase, IWorkspaceContainerControlViewModel, IMainWindowContent, IHelpSource
    {

        public WorkspaceContainerControlViewModel(Func<IWorkspaceContainerControlViewModel, INavigationControlViewModel> provider, ISwitchSiteFlyOutControlViewModel switchSiteFlyOutControlViewModel)
        {
            // The provider receives this instance, so the navigation view model is tied to this
            // container.
            NavigationControlViewModel = provider.Invoke(this);
            SwitchSiteFlyOutControlViewModel = switchSiteFlyOutControlViewModel;            
        }

        #region IWorkspaceContainerControlViewModel

        public IWorkspace CurrentWorkspace
        {
            get { return Get<IWorkspace>();
}
            set { Set(value); }
        }

        public INavigationControlViewModel NavigationControlViewModel
        {
            get { return Get<INavigationControlViewModel>(); }
            set { Set(value); }
        }

        public ISwitchSiteFlyOutControlViewModel SwitchSiteFlyOutControlViewModel { get; private set; }

        #endregion

        public HelpId HelpId
        {
            // Read on demand, so the help id follows whichever workspace is current at the time of
            // the help request.
            get { return CurrentWorkspace.HelpId; }
        }
    }
}
