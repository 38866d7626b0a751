/*
 * Installs and starts, uninstalls, or stops an application on a VapixDevice. Each of these calls
 * is async and cancellable and returns a CameraApplicationStatus, while the installation check
 * returns a plain bool.
 */
using System.Threading;
using System.Threading.Tasks;

using Telvonex.Vapix;

namespace CameraCompanion.Recordings.MotionDetection;

public interface ICameraApplicationService
{
    Task<CameraApplicationStatus> InstallAndStartAsync(VapixDevice device, CancellationToken ct);
    Task<CameraApplicationStatus> UninstallAsync(VapixDevice device, CancellationToken ct);
    Task<CameraApplicationStatus> StopAsync(VapixDevice device, CancellationToken ct);
    Task<bool> IsApplicationInstalledAsync(VapixDevice device, CancellationToken ct);
}

/// <summary>
/// Shared result of the application operations; Unknown is the enum's default value.
/// </summary>
public enum CameraApplicationStatus
{
    Unknown,
    Ok,
    NoContact,
    InvalidCredentials, 
    Error
}
