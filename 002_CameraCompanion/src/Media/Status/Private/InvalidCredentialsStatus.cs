namespace CameraCompanion.Media.Status.Private
{
    /// <summary>
    /// The invalid credentials control status.
    /// </summary>
    /// <seealso cref="CameraCompanion.Media.Status.CameraStatusBase" />
    internal class InvalidCredentialsStatus : CameraStatusBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCredentialsStatus"/> class.
        /// </summary>
        public InvalidCredentialsStatus()
        {
        }

        #endregion
    }
}
