namespace CameraCompanion.Media.Status.Private
{
    /// <summary>
    /// The no streaming allowed control status.
    /// </summary>
    /// <seealso cref="CameraCompanion.Media.Status.CameraStatusBase" />
    internal class NoStreamingAllowedStatus : CameraStatusBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NoStreamingAllowedStatus"/> class.
        /// </summary>
        public NoStreamingAllowedStatus()
        {
        }

        #endregion
    }
}
