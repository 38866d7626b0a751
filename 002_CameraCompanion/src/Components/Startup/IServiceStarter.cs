/*
 * Single entry point that starts the application's services.
 */
namespace CameraCompanion.Components.Startup
{
    public interface IServiceStarter
    {
        void StartServices();
    }
}
