/*
 * The two account kinds, operator and viewer, that the account dialog works with.
 */
namespace CameraCompanion.Sites.Access.User.Private
{
    internal enum AccountType
    {
        Operator,
        Viewer
    }
}
