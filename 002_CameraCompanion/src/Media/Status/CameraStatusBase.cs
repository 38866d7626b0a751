namespace CameraCompanion.Media.Status
{
    using Telvonex.UI.Mvvm;

    /// <summary>
    /// The camera control base class.
    /// </summary>
    internal abstract class CameraStatusBase : ViewModelBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraStatusBase"/> class.
        /// </summary>
        protected CameraStatusBase()
        {
        }
        #endregion
    }
}
