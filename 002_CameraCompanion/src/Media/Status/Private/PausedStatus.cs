namespace CameraCompanion.Media.Status.Private
{
    /// <summary>
    /// The paused control status.
    /// </summary>
    /// <seealso cref="CameraCompanion.Media.Status.CameraStatusBase" />
    internal class PausedStatus : CameraStatusBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PausedStatus"/> class.
        /// </summary>
        public PausedStatus()
        {
        }

        #endregion
    }
}
