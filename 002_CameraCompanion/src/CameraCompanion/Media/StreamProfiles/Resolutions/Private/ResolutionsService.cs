/*
 * Supplies the resolutions a device offers for one video source, fetching the needed image and
 * sensor parameters once per device address and port and caching the pending fetch.
 * GetResolutionsAsync goes through RetrieveAndFilterResolutionsAsync, which takes the cached or
 * new parameter task, reads the sensor aspect ratio, splits the comma-separated resolution list
 * and hands the result to ResolutionFilter. One lock guards the shared cache, and the ClearCache
 * methods drop entries so that the next request fetches again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;


namespace CameraCompanion.Media.StreamProfiles.Resolutions.Private
{
    using Properties = Telvonex.Vapix.Parameters.Properties;

    [SingleInstance]
    internal class ResolutionsService : IResolutionsService
    {
        private const char ResolutionSeparator = ',';
        /// <summary>
        /// Wildcard pattern for the resolution of every image source, so ParseResolutions can look
        /// up the entry for a given source index.
        /// </summary>
        private const string ViewResolutions = "Properties.Image.*.Resolution";

        private readonly IDeviceParamClient paramClient;
        /// <summary>
        /// Holds the task rather than its result, so concurrent callers for the same device share
        /// one in-flight request; keys are "address:port" strings built by GetDeviceKey.
        /// </summary>
        private readonly Dictionary<string, Task<NameValueCollection>> cachedResolutions = new Dictionary<string, Task<NameValueCollection>>();
        private readonly List<String> parameters = new List<string>
                                                       {
                                                           Properties.Image.Resolution, 
                                                           ImageSource.I(0).Sensor.AspectRatio,
                                                           ViewResolutions
                                                       };

        /// <summary>
        /// Guards every read and write of cachedResolutions, because Dictionary is not safe for
        /// concurrent use.
        /// </summary>
        private readonly object resolutionLock = new object();

        public ResolutionsService(IDeviceParamClient paramClient)
        {
            this.paramClient = paramClient;
        }

        public async Task<IEnumerable<Resolution>> GetResolutionsAsync(VapixDevice device,
                                                                       int videoSourceIndex,
                                                                       CancellationToken ct)
        {
            try
            {
                return await RetrieveAndFilterResolutionsAsync(device, videoSourceIndex, ct);
            }
            catch (VapixException exception)
            {
                Log.Warn("Error when acquiring resolutions for: {0}:{1}, {2}", device.Address, device.Port, exception);
                // A bare throw rethrows the same exception with its original stack trace after
                // logging.
                throw;

            }
        }

        public async Task<IEnumerable<Resolution>> GetResolutionsAsync(VapixCamera vapixCamera, CancellationToken ct)
        {
            // Uses the camera's own video source index.
            return await GetResolutionsAsync((VapixDevice)vapixCamera, vapixCamera.VideoSourceIndex, ct);
        }

        public void ClearCacheExcept(IEnumerable<Camera> exclusions = null)
        {
            // A null or empty exclusion list clears every cached entry.
            if (exclusions == null || !exclusions.Any())
            {
                Log.Info("Clearing the resolution cache.");
                lock (resolutionLock)
                {
                    cachedResolutions.Clear();
                }
            }
            else
            {
                // Maps each excluded camera to the same "address:port" key used for caching, so
                // matching is by address and port only.
                var deviceExclusions = exclusions.Select(camera => GetDeviceKey(camera.ToVapixDevice()));
                lock (resolutionLock)
                {
                    // ToList copies the keys to remove before the loop, because removing from the
                    // dictionary while enumerating its Keys would throw.
                    foreach (var key in cachedResolutions.Keys.Where(key => !deviceExclusions.Contains(key)).ToList())
                    {
                        cachedResolutions.Remove(key);
                    }
                }
            }
        }

        public void ClearCache(IEnumerable<Camera> cameras)
        {
            foreach (var camera in cameras)
            {
                ClearCache(camera);
            }
        }

        public void ClearCache(Camera camera)
        {
            // Precondition: a camera is required, since its address and port form the cache key.
            Parameter.RequiresNotNull(camera);

            Log.Info("Clearing resolution cache for camera: {0}:{1}", camera.Address, camera.Port);

            lock (resolutionLock)
            {
                cachedResolutions.Remove(GetDeviceKey(camera.ToVapixDevice()));
            }
        }

        private async Task<IEnumerable<Resolution>> RetrieveAndFilterResolutionsAsync(VapixDevice device,
                                                                                      int videoSourceIndex,
                                                                                      CancellationToken ct)
        {
            Log.Info("Retrieving resolutions for: {0}:{1}", device.Address, device.Port);
            try
            {
                // May return a shared task that is already complete, in which case the await
                // finishes without a new request.
                var apiResponse = await RetrieveResolutionsAsync(device, ct);
                var nativeAspectRatio = GetNativeAspectRatio(apiResponse);
                var resolutions = ParseResolutions(apiResponse, videoSourceIndex, nativeAspectRatio);

                return ResolutionFilter.FilterResolutions(resolutions);
            }
            catch (VapixException exception)
            {
                Log.Warn("Error when acquiring resolutions for: {0}:{1}, {2}", device.Address, device.Port, exception);
                throw;
            }
        }

        private Task<NameValueCollection> RetrieveResolutionsAsync(VapixDevice device, CancellationToken ct)
        {
            lock (resolutionLock)
            {
                Task<NameValueCollection> resolutions;
                if (cachedResolutions.TryGetValue(GetDeviceKey(device), out resolutions))
                {
                    // A faulted or canceled fetch is evicted and replaced, so one failure is not
                    // returned forever; running or completed tasks are reused.
                    if (!resolutions.IsFaulted && !resolutions.IsCanceled)
                    {
                        return resolutions;
                    }
                    cachedResolutions.Remove(GetDeviceKey(device));
                }

                Log.Info("Retrieving resolutions for: {0}:{1}", device.Address, device.Port);
                // The request is started but not awaited, so the lock is held only while the task
                // is created and stored.
                resolutions = paramClient.GetParametersAsync(device, parameters, ct);
                cachedResolutions.Add(GetDeviceKey(device), resolutions);

                return resolutions;
            }
        }

        private static IEnumerable<Resolution> ParseResolutions(NameValueCollection parameters, int videoSourceIndex, AspectRatio nativeAspectRatio)
        {
            // Prefers the per-source value and falls back to the general one when it is absent;
            // for videoSourceIndex 1, the Properties.Image.I(1).Resolution value is used if
            // present.
            var resList = parameters[Properties.Image.I(videoSourceIndex).Resolution] ?? parameters[Properties.Image.Resolution];
            // A missing or blank list yields no resolutions; otherwise each comma-separated entry
            // is converted using the sensor's native aspect ratio.
            return !string.IsNullOrWhiteSpace(resList)
                ? resList.Split(ResolutionSeparator).Select(resolution => VideoResolutionConverter.ParseResolution(resolution, nativeAspectRatio))
                : Enumerable.Empty<Resolution>();
        }

        private static string GetDeviceKey(VapixDevice device)
        {
            // Invariant culture keeps the key format the same whatever the current locale is.
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", device.Address, device.Port);
        }

        private static AspectRatio GetNativeAspectRatio(NameValueCollection parameters)
        {
            // Always reads the sensor of image source 0, whatever video source index was
            // requested.
            return AspectRatioCalculator.ParseAspectRatio(parameters[ImageSource.I(0).Sensor.AspectRatio]);
        }
    }
}
