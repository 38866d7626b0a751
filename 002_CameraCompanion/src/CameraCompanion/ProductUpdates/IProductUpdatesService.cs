using System;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    public interface IProductUpdatesService
    {
        event EventHandler<NewUpdateEventArgs> NewUpdateAvailable;

        Task DownloadLatestVersionAsync();
    }
}
