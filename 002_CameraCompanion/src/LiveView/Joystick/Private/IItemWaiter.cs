using System.Threading.Tasks;

namespace CameraCompanion.LiveView.Joystick.Private
{
    /// <summary>
    /// Hands the latest item added to the one waiting for it; an item not yet taken is replaced by a newer one.
    /// </summary>
    internal interface IItemWaiter<T>
    {
        void Add(T item);

        Task<T> TakeAsync();
    }
}
