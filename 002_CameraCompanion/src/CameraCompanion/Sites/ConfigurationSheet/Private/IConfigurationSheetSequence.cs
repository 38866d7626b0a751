/*
 * Collects configuration data from one Camera, asynchronously; the work can be cancelled through
 * the token.
 */
namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    using System.Threading;
    using System.Threading.Tasks;

    using Cameras;

    internal interface IConfigurationSheetSequence
    {
        Task<CameraConfigurationData> GetCameraConfigurationDataAsync(Camera camera, CancellationToken ct);
    }
}
