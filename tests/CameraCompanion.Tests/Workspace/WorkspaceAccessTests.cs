/*
 * For each access level, checks which of the live view, recordings and configuration workspaces
 * the workspace access service allows, after the current user service sets that level in a fresh
 * TestProgram.
 */
using CameraCompanion.Components.Workspace;
using CameraCompanion.Sites.Access.User;
using Xunit;

namespace CameraCompanion.Tests.Workspace
{
    /// <summary>
    /// Which workspaces the navigation lets the logged-in user open, by the user's access level on the site's cameras.
    /// </summary>
    public class WorkspaceAccessTests
    {
        /// <summary>
        /// Each lower level loses one more workspace: configuration first, then recordings, then
        /// live view, so Unknown opens none.
        /// </summary>
        [Theory]
        [InlineData(UserAccessLevel.Administrator, true, true, true)]
        [InlineData(UserAccessLevel.Operator, true, true, false)]
        [InlineData(UserAccessLevel.Viewer, true, false, false)]
        [InlineData(UserAccessLevel.Unknown, false, false, false)]
        public void WorkspacesOpenByTheUsersAccessLevel(UserAccessLevel level, bool liveView, bool recordings, bool configuration)
        {
            using (var program = new TestProgram())
            {
                program.Resolve<ICurrentUserService>().SetCurrentUser(level);

                var access = program.Resolve<IWorkspaceAccessService>();

                Assert.Equal(liveView, access.CanAccessLiveView);
                Assert.Equal(recordings, access.CanAccessRecordings);
                Assert.Equal(configuration, access.CanAccessConfiguration);
            }
        }
    }
}
