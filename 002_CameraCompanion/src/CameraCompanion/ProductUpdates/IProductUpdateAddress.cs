/*
 * Supplies two addresses as text: the update server and the product download.
 */
namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    public interface IProductUpdateAddress
    {
        string UpdateServerAddress { get; }

        string DownloadProductAddress { get; }
    }
}
