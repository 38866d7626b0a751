/*
 * Holds the current user's access level and name. Unknown is the first member of UserAccessLevel,
 * so it is that enum's default value.
 */
namespace CameraCompanion.Sites.Access.User
{
    public interface ICurrentUserService
    {
        UserAccessLevel CurrentUserAccessLevel { get; }
        string CurrentUserName { get; }
        void SetCurrentUser(UserAccessLevel userAccessLevel);
    }

    public enum UserAccessLevel
    {
        Unknown,
        Administrator,
        Operator,
        Viewer
    }
}
