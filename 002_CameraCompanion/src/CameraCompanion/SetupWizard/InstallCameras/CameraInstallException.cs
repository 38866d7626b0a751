using System;

namespace CameraCompanion.SetupWizard.InstallCameras
{
    /// <summary>
    /// An install step could not set up the camera: the install sequence reports the camera failed.
    /// </summary>
    public class CameraInstallException : Exception
    {
        /// <summary>
        /// When wrapping a device or I/O failure, use the inner-exception overload so the cause is
        /// kept.
        /// </summary>
        public CameraInstallException(string message)
            : base(message)
        {
        }

        public CameraInstallException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
