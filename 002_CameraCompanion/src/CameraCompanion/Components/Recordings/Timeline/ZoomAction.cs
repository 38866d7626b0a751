namespace CameraCompanion.Components.Recordings.Timeline
{
    /// <summary>
    /// Enumeration of timeline zoom actions
    /// </summary>
    public enum ZoomAction
    {
        /// <summary>
        /// Zooms in on the timeline
        /// </summary>
        ZoomIn,

        /// <summary>
        /// Zooms out on the timeline
        /// </summary>
        ZoomOut
    }
}
