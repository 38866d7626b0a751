namespace CameraCompanion.LiveView.Private
{
    using System;
    using Cameras;

    /// <summary>
    ///     High quality timeout event arguments.
    /// </summary>
    internal class HighQualityTimeoutEventArgs : EventArgs
    {
        /// <summary>
        ///     Creates a new instance of the <see cref="HighQualityTimeoutEventArgs" /> class.
        /// </summary>
        /// <param name="cameraId">The camera id.</param>
        public HighQualityTimeoutEventArgs(CameraId cameraId)
        {
            // Carries only the camera id, fixed at construction, so handlers tell cameras apart by
            // this value alone.
            this.CameraId = cameraId;
        }

        /// <summary>
        ///     Gets the camera id.
        /// </summary>
        public CameraId CameraId { get; }
    }
}
