/*
 * Checks a password against a device connection for each access level: admin, operator and viewer.
 * Each check returns a bool and is asynchronous and cancellable.
 */
namespace CameraCompanion.Sites.Access.User
{
    using System.Threading;
    using System.Threading.Tasks;

    using Devices.DeviceConnection;

    internal interface IUserCredentialsVerifier
    {
        Task<bool> IsAdminPasswordAsync(DeviceConnectionInfo deviceConnectionInfo, string password, CancellationToken ct);
        Task<bool> IsOperatorPasswordAsync(DeviceConnectionInfo deviceConnectionInfo, string password, CancellationToken ct);
        Task<bool> IsViewerPasswordAsync(DeviceConnectionInfo deviceConnectionInfo, string password, CancellationToken ct);
    }
}
