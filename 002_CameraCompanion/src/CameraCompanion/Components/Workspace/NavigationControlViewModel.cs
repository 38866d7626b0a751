/*
 * Holds the live view, recordings and configuration workspaces and switches the shared workspace
 * container between them. The switching is done through commands whose availability comes from the
 * workspace access service. Live view is selected on construction. Switching to configuration may
 * require a password dialog; a failed or cancelled attempt keeps the current workspace and
 * refreshes the IsXShowing flags. A warning count set from outside drives WarningVisibility and
 * triggers a refresh of every bound property.
 */
using System;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using CameraCompanion.ApplicationWindow.Workspace;
using CameraCompanion.Components.Configuration.Sites.WorkspaceAccess;
using CameraCompanion.LiveView;
using CameraCompanion.Recordings;
using CameraCompanion.Sites.Access.Workspace;
using Telvonex.UI.Mvvm;
using System.Windows;
using System.Windows.Input;

namespace CameraCompanion.Components.Workspace
{
    [SingleInstance]
    internal class NavigationControlViewModel 
        : ViewModelBase, INavigationControlViewModel
    {
        private readonly IConfigurationAccessControlViewModel configurationAccessControlViewModel;
        private readonly IViewService viewService;
        private readonly IWorkspaceAccessService workspaceAccessService;
        private readonly Func<IEnterPasswordDialogViewModel> enterPasswordDialogViewModelProvider;

        public NavigationControlViewModel(
            IWorkspaceContainerControlViewModel workspaceControl,
            IConfigurationControlViewModel configurationControl, 
            ILiveViewControlViewModel liveViewControl, 
            IRecordingsControlViewModel recordingsControl, 
            IConfigurationAccessControlViewModel configurationAccessControlViewModel,
            IViewService viewService,
            IWorkspaceAccessService workspaceAccessService,
            Func<IEnterPasswordDialogViewModel> enterPasswordDialogViewModelProvider)
        {
            this.configurationAccessControlViewModel = configurationAccessControlViewModel;
            this.viewService = viewService;
            this.workspaceAccessService = workspaceAccessService;
            this.enterPasswordDialogViewModelProvider = enterPasswordDialogViewModelProvider;
            WorkspaceContainer = workspaceControl;
            Configuration = configurationControl;
            LiveView = liveViewControl;
            Recordings = recordingsControl;

            // Each can-execute delegate queries the access service every time it is evaluated, so
            // access changes take effect whenever the command system re-checks it.
            ShowConfigurationCommand = new RelayCommand(
                ShowConfiguration,
                () => workspaceAccessService.CanAccessConfiguration);
            ShowLiveViewCommand = new RelayCommand(
                ShowLiveView,
                () => workspaceAccessService.CanAccessLiveView);
            ShowRecordingsCommand = new RelayCommand(
                ShowRecordings,
                () => workspaceAccessService.CanAccessRecordings);

            // Called after the workspaces are assigned so live view is the initial workspace;
            // called any earlier, it would put null into the container.
            ShowLiveView();
        }

        public IWorkspace LiveView { get; private set; }
        public IWorkspace Recordings { get; private set; }
        public IWorkspace Configuration { get; private set; }

        public ICommand ShowConfigurationCommand { get; private set; }
        public ICommand ShowLiveViewCommand { get; private set; }
        public ICommand ShowRecordingsCommand { get; private set; }

        public IWorkspaceContainerControlViewModel WorkspaceContainer { get; private set; }

        /// <summary>
        /// Computed on each read by comparing the container's current workspace with each stored
        /// workspace by reference.
        /// </summary>
        public bool IsLiveViewWorkspaceShowing => WorkspaceContainer.CurrentWorkspace == LiveView;
        public bool IsRecordingsWorkspaceShowing => WorkspaceContainer.CurrentWorkspace == Recordings;
        public bool IsConfigurationWorkspaceShowing => WorkspaceContainer.CurrentWorkspace == Configuration;

        public Visibility WorkspaceNavigationVisibility
        {
            get
            {
                // Live view access alone does not show the navigation; it appears only when
                // configuration or recordings can be reached.
                if (workspaceAccessService.CanAccessConfiguration || workspaceAccessService.CanAccessRecordings)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility WarningVisibility
        {
            get
            {
                // Without configuration access the warning area is Hidden, keeping its layout
                // space, rather than Collapsed. With access, a count of 3 gives Visible and 0
                // gives Collapsed; a negative count is also non-zero and shows as Visible.
                if (!workspaceAccessService.CanAccessConfiguration)
                    return Visibility.Hidden;

                if (NumberOfWarnings != 0)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public int NumberOfWarnings
        {
            get { return Get<int>(); }
            private set { Set(value); }
        }

        public void SetWarningCount(int numberOfWarnings)
        {
            // Setting the same count again does nothing. A change refreshes all properties, so
            // WarningVisibility, which depends on the count, is re-read too.
            if (numberOfWarnings != NumberOfWarnings)
            {
                NumberOfWarnings = numberOfWarnings;
                NotifyAllPropertiesChanged();                
            }
        }
        
        private void ShowConfiguration()
        {
            Log.Info("ControlEvent - Show configuration workspace");
            
            // The password prompt is skipped when configuration is already showing, so selecting
            // it again does not ask a second time.
            if (configurationAccessControlViewModel.IsConfigurationProtected && !IsConfigurationWorkspaceShowing)
            {
                var enterPasswordDialogViewModel = enterPasswordDialogViewModelProvider();
                var result = viewService.ShowDialog<EnterPasswordDialog>(this, enterPasswordDialogViewModel);

                // The dialog result is compared with true, so both false and null count as not
                // confirmed.
                if (result != true)
                {
                    Log.Info("ControlEvent - Did not enter correct password. Do not show configuration workspace");
                    // The current workspace stays unchanged; raising the IsXShowing notifications
                    // lets bound views re-read them and return to the workspace still showing.
                    UpdateIsShowingProperties();
                    return;
                }
            }

            WorkspaceContainer.CurrentWorkspace = Configuration;
        }

        private void ShowLiveView()
        {
            Log.Info("ControlEvent - Show live view workspace");
            WorkspaceContainer.CurrentWorkspace = LiveView;
        }

        private void ShowRecordings()
        {
            Log.Info("ControlEvent - Show recordings workspace");
            WorkspaceContainer.CurrentWorkspace = Recordings;
        }

        private void UpdateIsShowingProperties()
        {
            OnPropertiesChanged(() => IsLiveViewWorkspaceShowing);
            OnPropertiesChanged(() => IsRecordingsWorkspaceShowing);
            OnPropertiesChanged(() => IsConfigurationWorkspaceShowing);
        }
    }
}
