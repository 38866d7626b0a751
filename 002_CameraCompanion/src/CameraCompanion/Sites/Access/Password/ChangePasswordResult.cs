/*
 * Pairs a camera with the outcome of a password change on it; both values are set once in the
 * constructor and are read-only afterwards.
 */
namespace CameraCompanion.Sites.Access.Password
{
    using Cameras;

    public class ChangePasswordResult
    {
        public ChangePasswordResult(Camera camera, ChangePasswordResultType resultType)
        {
            Camera = camera;
            ResultType = resultType;
        }

        public ChangePasswordResultType ResultType { get; private set; }

        public Camera Camera { get; private set; }
    }
}
