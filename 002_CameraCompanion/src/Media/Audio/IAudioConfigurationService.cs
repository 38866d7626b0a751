using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.Audio
{
    /// <summary>
    /// Reads and turns on or off a camera's audio.
    /// </summary>
    public interface IAudioConfigurationService
    {
        Task<CameraAudioStatus> GetAudioStatusAsync(Camera camera, CancellationToken ct);

        Task SetAudioAsync(Camera camera, bool enabled, CancellationToken ct);
    }
}
