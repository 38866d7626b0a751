/*
 * Compares a camera number with the per-site camera limit, which is read again from the limit
 * setting on every check.
 */
namespace CameraCompanion.Sites.Private
{
    internal class CamerasPerSiteLimitService : ICamerasPerSiteLimitService
    {
        private readonly ICameraLimitSetting cameraLimit;

        public CamerasPerSiteLimitService(ICameraLimitSetting cameraLimit)
        {
            this.cameraLimit = cameraLimit;
        }

        public int DefaultCameraLimit
        {
            get { return cameraLimit.Value; }
        }

        /// <summary>
        /// Reaching the limit includes equality: with a limit of 8, the number 8 reaches it but
        /// does not exceed it, and 9 does both.
        /// </summary>
        public bool CameraLimitReached(int cameraNumber)
        {
            return cameraNumber >= DefaultCameraLimit;
        }

        public bool CameraLimitExceeded(int cameraNumber)
        {
            return cameraNumber > DefaultCameraLimit;
        }
    }
}
