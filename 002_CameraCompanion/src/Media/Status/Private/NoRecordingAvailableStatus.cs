namespace CameraCompanion.Media.Status.Private
{
    /// <summary>
    /// The no recording available control status.
    /// </summary>
    /// <seealso cref="CameraCompanion.Media.Status.CameraStatusBase" />
    internal class NoRecordingAvailableStatus : CameraStatusBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NoRecordingAvailableStatus"/> class.
        /// </summary>
        public NoRecordingAvailableStatus()
        {
        }

        #endregion
    }
}
