namespace CameraCompanion.Media.Status.Private
{
    /// <summary>
    /// The no contact control status.
    /// </summary>
    /// <seealso cref="CameraCompanion.Media.Status.CameraStatusBase" />
    internal class NoContactStatus : CameraStatusBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NoContactStatus"/> class.
        /// </summary>
        public NoContactStatus()
        {
        }

        #endregion
    }
}
