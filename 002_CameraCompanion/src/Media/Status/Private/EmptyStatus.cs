namespace CameraCompanion.Media.Status.Private
{
    /// <summary>
    /// The empty control status.
    /// </summary>
    /// <seealso cref="CameraCompanion.Media.Status.CameraStatusBase"/>
    internal class EmptyStatus : CameraStatusBase
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyStatus"/> class.
        /// </summary>
        public EmptyStatus()
        {
        }
        #endregion
    }
}
