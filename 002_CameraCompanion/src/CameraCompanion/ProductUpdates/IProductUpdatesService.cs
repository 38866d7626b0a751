using System;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    public interface IProductUpdatesService
    {
        event EventHandler<NewUpdateEventArgs> NewUpdateAvailable;
    }
}
