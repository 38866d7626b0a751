/*
 * Installs the admin account on one camera with the given password, asynchronously.
 */
namespace CameraCompanion.SetupWizard.InstallCameras
{
    using System.Threading.Tasks;

    public interface IUserInstallation
    {
        Task InstallAdminAsync(InstallCamera camera, string password);
    }
}
