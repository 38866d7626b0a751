/*
 * Decides which workspaces the current user may open from the access level reported by the current
 * user service, read anew on each property access. Live view allows User, Master and
 * Administrator; recordings allow User and Master; configuration allows Master only. Any other
 * level is denied everything.
 */
using Services.Components.UserAccess;

namespace CameraCompanion.Components.Workspace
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
                return currentUserService.CurrentUserAccessLevel == UserAccessLevel.User ||
                       currentUserService.CurrentUserAccessLevel == UserAccessLevel.Master ||
                       currentUserService.CurrentUserAccessLevel == UserAccessLevel.Administrator;
            }
        }

        public bool CanAccessRecordings
        {
            get
            {
                return currentUserService.CurrentUserAccessLevel == UserAccessLevel.User ||
                       currentUserService.CurrentUserAccessLevel == UserAccessLevel.Master;
            }
        }

        public bool CanAccessConfiguration
        {
            get { return currentUserService.CurrentUserAccessLevel == UserAccessLevel.Master; }
        }
    }
}
