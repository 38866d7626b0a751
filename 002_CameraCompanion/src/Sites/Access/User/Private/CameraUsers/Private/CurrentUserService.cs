/*
 * Holds which of three access levels belongs to the current user and maps that level to its
 * configured user name. SetCurrentUser stores the level, and it is read back unchanged. The name
 * is looked up from the matching setting on every read, so it follows changes to the settings.
 */
namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
    using Telvonex.Core.DependencyInjection;
    using global::Common.Settings;

    [SingleInstance]
    internal class CurrentUserService : ICurrentUserService
    {
        private readonly IAdminUserNameSetting adminUserName;
        private readonly IOperatorUserNameSetting operatorUserName;
        private readonly IViewerUserNameSetting viewerUserName;

        /// <summary>
        /// Holds the enum's default value until SetCurrentUser is first called.
        /// </summary>
        private UserAccessLevel currentUserAccessLevel;

        public CurrentUserService(IAdminUserNameSetting adminUserName, IOperatorUserNameSetting operatorUserName, IViewerUserNameSetting viewerUserName)
        {
            this.adminUserName = adminUserName;
            this.operatorUserName = operatorUserName;
            this.viewerUserName = viewerUserName;
        }

        public UserAccessLevel CurrentUserAccessLevel
        {
            get { return this.currentUserAccessLevel; }
        }

        public string CurrentUserName
        {
            get
            {
                switch(this.currentUserAccessLevel)
                {
                    case UserAccessLevel.Administrator:
                        return this.adminUserName.Value;

                    case UserAccessLevel.Operator:
                        return this.operatorUserName.Value;

                    case UserAccessLevel.Viewer:
                        return this.viewerUserName.Value;
                }

                // Any level outside the three cases, such as an undefined enum value, gives null
                // instead of a name.
                return null;
            }
        }

        public void SetCurrentUser(UserAccessLevel userAccessLevel)
        {
            this.currentUserAccessLevel = userAccessLevel;
        }
    }
}
