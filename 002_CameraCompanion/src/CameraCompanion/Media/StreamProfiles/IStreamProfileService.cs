/*
 * Declares awaitable stream profile operations on cameras. Profiles can be read by one name, by a
 * list of names, or by a list of names in containing form. Default profiles can be created on one
 * camera or on several cameras that share a serial number. High and low profiles can be fetched
 * together or the defaults one at a time, and profiles can be updated, removed and created. Some
 * members take a VapixCamera and others a VapixDevice. Removal is the only member without a
 * cancellation token.
 */
namespace CameraCompanion.Media.StreamProfiles
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Vapix;

    using CameraCompanion.Cameras;

    /// <summary>
    /// The stream profiles of a camera: read, created with the program's defaults, changed and removed.
    /// </summary>
    public interface IStreamProfileService
    {
        Task<StreamProfile> TryGetStreamProfileAsync(VapixCamera camera, string streamProfileName, CancellationToken ct);

        Task<IEnumerable<StreamProfile>> GetStreamProfilesAsync(VapixDevice camera, IEnumerable<string> streamProfileNames, CancellationToken ct);

        Task<IEnumerable<StreamProfile>> GetStreamProfilesContainingNamesAsync(VapixDevice camera, IEnumerable<string> streamProfileNames, CancellationToken ct);

        Task CreateDefaultStreamProfilesAsync(VapixCamera camera, CancellationToken ct);

        Task CreateDefaultStreamProfilesAsync(IEnumerable<VapixCamera> camerasSameSerial, CancellationToken ct);

        Task<IEnumerable<StreamProfile>> GetHighAndLowStreamProfilesAsync(VapixCamera camera, CancellationToken ct);

        Task<StreamProfile> GetDefaultHighStreamProfileAsync(VapixCamera camera, CancellationToken ct);

        Task<StreamProfile> GetDefaultLowStreamProfileAsync(VapixCamera camera, CancellationToken ct);

        Task UpdateStreamProfileAsync(VapixDevice camera, StreamProfile profile, CancellationToken ct);

        Task RemoveStreamProfilesAsync(VapixDevice device, IEnumerable<StreamProfile> profilesToRemove);

        Task CreateStreamProfilesAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfilesToAdd, CancellationToken ct);
    }
}
