/*
 * Maps the current user's access level to the workspaces that user may open. Administrator gets
 * all three, Operator gets live view and recordings, and Viewer gets live view only. Any other
 * level value gets none. The level is fetched again on every property read.
 */
using CameraCompanion.Components.Workspace;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.ApplicationWindow.Workspace.Private
{
    internal class WorkspaceAccessService : IWorkspaceAccessService
    {
        private readonly ICurrentUserService currentUserService;

        public WorkspaceAccessService(ICurrentUserService currentUserService)
        {
            this.currentUserService = currentUserService;
        }

        public bool CanAccessLiveView
        {
            get 
            {
                // Any level other than the three listed here, whatever the enum defines, yields
                // false.
                return this.currentUserService.CurrentUserAccessLevel == UserAccessLevel.Administrator ||
                    this.currentUserService.CurrentUserAccessLevel == UserAccessLevel.Operator ||
                    this.currentUserService.CurrentUserAccessLevel == UserAccessLevel.Viewer;
            }
        }

        public bool CanAccessRecordings
        {
            get 
            {
                return this.currentUserService.CurrentUserAccessLevel == UserAccessLevel.Administrator ||
                    this.currentUserService.CurrentUserAccessLevel == UserAccessLevel.Operator;
            }
        }

        public bool CanAccessConfiguration
        {
            get
            {
                return this.currentUserService.CurrentUserAccessLevel == UserAccessLevel.Administrator;
            }
        }
    }
}
