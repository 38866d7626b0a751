/*
 * Resource monitor that exposes only Start to begin monitoring.
 */
namespace CameraCompanion.ApplicationStartup.Services.Private.Diagnostics
{
    public interface IResourceMonitor
    {
        void Start();
    }
}
