/*
 * Whether an account exists on no cameras, all of them or some of them, or if this is unknown.
 */
namespace CameraCompanion.Sites.Access.User.Private.CameraUsers
{
    internal enum AccountExist
    {
        Unknown,
        OnNoCameras,
        OnAllCameras,
        OnSomeCameras
    }
}
