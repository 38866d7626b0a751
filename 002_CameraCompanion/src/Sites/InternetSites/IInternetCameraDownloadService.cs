using System.Threading.Tasks;
using Telvonex.Core.DependencyInjection;

namespace CameraCompanion.Sites.InternetSites
{
    // Download and write urls and macs from a cloud
    [SingleInstance]
    public interface IInternetCameraDownloadService
    {
        Task DownloadAsync();

        Task UpdateAsync();

        /// <summary>
        /// DownloadAsync and UpdateAsync take no token, so a running call is stopped through this
        /// method instead.
        /// </summary>
        void Cancel();
    }
}
