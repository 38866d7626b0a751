/*
 * Tells whether a camera, or a bare address string, is remote.
 */
namespace CameraCompanion.RemoteAccess
{
    using CameraCompanion.Cameras;

    public interface IRemoteAccessInformationService
    {
        bool IsRemote(Camera camera);

        bool IsRemote(string address);
    }
}
