/*
 * Fetches a snapshot image from one camera video source and returns it as an in-memory stream. The
 * public method packs the address, port, credentials and source index into a video source and runs
 * the fetch on the thread pool. The fetch first asks the resolutions service what the source
 * supports. If it reports any, the closest match to the requested size goes into the snapshot
 * options; otherwise no resolution is sent. A failed resolution query is logged and counts as an
 * empty list, so a snapshot is still attempted.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Image;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Cameras.Snapshot.Private
{
    class SnapshotService : ISnapshotService
    {
        private readonly IImageClient imageClient;
        private readonly IDesiredResolutionService desiredResolutionService;
        private readonly IResolutionsService resolutionsService;
        /// <summary>
        /// Target size used when the caller passes no desired resolution, so a plain call asks for
        /// the match closest to 160x120.
        /// </summary>
        private readonly Resolution defaultSnapshotResolution = new Resolution(160, 120);

        public SnapshotService(IImageClient imageClient, IDesiredResolutionService desiredResolutionService, IResolutionsService resolutionsService)
        {
            this.imageClient = imageClient;
            this.desiredResolutionService = desiredResolutionService;
            this.resolutionsService = resolutionsService;
        }

        public async Task<Stream> GetSnapshotAsync(string address, int port, NetworkCredential credentials, int videoSourceIndex, bool isMultiplePortDevice, CancellationToken ct, Resolution desiredResolution = null, bool useOverview = false)
        {
            VapixVideoSource device = new VapixVideoSource(address, port, credentials, videoSourceIndex);
            // The token goes both to Task.Run and to the inner call, so a request cancelled before
            // it is scheduled never starts.
            return await Task.Run(async () => await GetSnapshotAsync(device, desiredResolution ?? defaultSnapshotResolution, useOverview, ct), ct);
        }

        private async Task<Stream> GetSnapshotAsync(VapixVideoSource device, Resolution desiredResolution, bool useOverview, CancellationToken ct)
        {
            var resolutions = await GetResolutionsAsync(device.Address, device.Port, device.Credentials, device.VideoSourceIndex, ct);

            SnapshotOptions snapshotOptions;
            if (resolutions.Any())
            {
                // Runs only when the list is non-empty, so the chosen resolution always comes from
                // what the device reported.
                Resolution newResolution = desiredResolutionService.CalculateBestResolution(resolutions, desiredResolution, AspectRatio.Unknown);
                snapshotOptions = new SnapshotOptions(newResolution.ToString(), false, false, false, false, useOverview);
            }
            else
            {
                // A null resolution string leaves the choice of image size to the device.
                snapshotOptions = new SnapshotOptions(null, false, false, false, false, useOverview);
            }

            var snapshot = await imageClient.GetSnapshotAsync(device, snapshotOptions, ct);

            // Wraps the returned bytes in a new stream that the caller owns and must dispose.
            return new MemoryStream(snapshot);
        }

        private async Task<System.Collections.Generic.IEnumerable<Resolution>> GetResolutionsAsync(string address, int port, NetworkCredential credentials, int videoSourceIndex, CancellationToken ct)
        {
            var device = new VapixDevice(address, port, credentials);
            try
            {
                return await resolutionsService.GetResolutionsAsync(device, videoSourceIndex, ct);
            }
            catch (VapixException e)
            {
                // Only VapixException is caught; any other exception propagates. The empty list
                // sends the caller down the no-resolution branch.
                Log.Warn("Error when acquiring resolutions from {0}:{1} - {2}", address, port, videoSourceIndex, e);
                return new System.Collections.Generic.List<Resolution>();
            }
        }
    }
}
