/*
 * Default limit on cameras per site, with checks for reaching and for exceeding it.
 */
namespace CameraCompanion.Sites
{
    public interface ICamerasPerSiteLimitService
    {
        int DefaultCameraLimit { get; }
        bool CameraLimitReached(int cameraNumber);
        bool CameraLimitExceeded(int cameraNumber);
    }
}
