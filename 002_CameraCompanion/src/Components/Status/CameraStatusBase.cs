/*
 * Abstract base shared by camera status view models; it adds no members to ViewModelBase.
 */
namespace CameraCompanion.Components.Status
{
    using Telvonex.UI.Mvvm;

    public abstract class CameraStatusBase : ViewModelBase
    {
        protected CameraStatusBase()
        {
        }
    }
}
