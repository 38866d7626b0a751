namespace CameraCompanion.Components.Recordings.Timeline
{
    /// <summary>
    /// Enumeration of Tick types.
    /// </summary>
    public enum TimelineTickType
    {
        /// <summary>
        /// The item does not correspond to any type.
        /// </summary>
        Unknown,

        /// <summary>
        /// Longer line with text.
        /// </summary>
        WithText,

        /// <summary>
        /// Shorter line without text.
        /// </summary>
        WithoutText,
        
        /// <summary>
        /// Dotted line after the present time.
        /// </summary>
        InFuture
    }
}
