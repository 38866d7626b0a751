/*
 * Decides Vmd2 and Vmd3 support. One async, cancellable check queries a camera for Vmd3. Two
 * synchronous checks decide from an embedded development version and a port/view flag, and the
 * Vmd3 check also uses multiple-configuration support and the product type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Telvonex.Vapix;

namespace CameraCompanion.Recordings.MotionDetection;

public interface IVmdSupportService
{
    Task<bool> IsVmd3SupportedAsync(VapixCamera camera, CancellationToken ct);
    bool IsVmd2Supported(Version embeddedDevelopmentVersion, bool isMultiplePortButNotMultipleView);

    bool IsVmd3Supported(
        Version embeddedDevelopmentVersion,
        bool isMultiplePortButNotMultipleView,
        bool supportsMultipleConfiguration,
        string productType);
}
