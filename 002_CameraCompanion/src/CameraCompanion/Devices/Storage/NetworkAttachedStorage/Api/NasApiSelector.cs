/*
 * Picks, per host, the NAS API implementation that answers that host and remembers the choice.
 * GetNasApiAsync runs the lookup on the thread pool. Under syncLock it returns a cached API, or
 * else joins or starts one shared search per host, which tries the QNAP API and then the Buffalo
 * API and takes the first that verifies. Only non-null results are cached, so a host with no match
 * is searched again on the next call; GetNasApiFromCache only reads the cache.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.DependencyInjection;
    using Telvonex.Core.Logging;

    [SingleInstance]
    internal class NasApiSelector : INasApiSelector
    {
        private readonly IList<INasApi> nasApiList;
        /// <summary>
        /// Maps each host to its verified API; entries are only added, never replaced or removed.
        /// </summary>
        private readonly Dictionary<string, INasApi> verifiedApiList = new Dictionary<string, INasApi>();
        /// <summary>
        /// Searches in flight, keyed by host, so concurrent callers for one host await the same
        /// task instead of probing the device twice.
        /// </summary>
        private readonly Dictionary<string, Task<INasApi>> ongoingRequests = new Dictionary<string, Task<INasApi>>();
        private readonly object syncLock = new object();

        public NasApiSelector(IQnapNasApi qnapApi, IBuffaloNasApi buffaloNasApi)
        {
            this.nasApiList = new List<INasApi> { qnapApi, buffaloNasApi };
        }

        public INasApi GetNasApiFromCache(string host)
        {
            Log.Info("Getting NAS API for host {0}.", host);

            lock (this.syncLock)
            {
                INasApi api;
                return this.verifiedApiList.TryGetValue(host, out api) ? api : null;
            }
        }

        public async Task<INasApi> GetNasApiAsync(string host, CancellationToken ct)
        {
            Log.Info("Getting NAS API for host {0}.", host);
            
            return await Task.Run(async () => await this.GetNasApiIfExistsAsync(host, ct), ct);
        }

        private async Task<INasApi> GetNasApiIfExistsAsync(string host, CancellationToken ct)
        {
            Task<INasApi> apiTask;

            lock (this.syncLock)
            {
                INasApi api;

                if (this.verifiedApiList.TryGetValue(host, out api))
                {
                    Log.Info("Getting cached NAS API: {0}", host);
                    return api;
                }

                if (this.ongoingRequests.TryGetValue(host, out apiTask) == false)
                {
                    Log.Info("Searching for correct NAS API: {0}", host);
                    apiTask = this.SearchCorrectNasApiAsync(host, ct);
                    this.ongoingRequests.Add(host, apiTask);
                }
            }

            try
            {
                // Every caller, including one that joined an existing task, awaits it here; a
                // WebException from the probe yields null instead of an error.
                return await this.StartNasApiSearchAsync(host, apiTask);
            }
            catch (WebException e)
            {
                Log.Info("Error communicating with NAS: {0}", e);
                return null;
            }
            finally
            {
                lock (this.syncLock)
                {
                    // The first caller to finish removes the entry, and later removals find
                    // nothing; after this a new call starts a fresh search unless a result was
                    // cached.
                    this.ongoingRequests.Remove(host);
                }
            }
        }

        private async Task<INasApi> StartNasApiSearchAsync(string host, Task<INasApi> apiTask)
        {
            var result = await apiTask;
            if (result == null)
            {
                Log.Info("No NAS API found: {0}", host);
                return null;
            }

            Log.Info("Successfully retrieved NAS API: {0}", host);

            lock (this.syncLock)
            {
                // Several callers awaiting the same task reach this point with the same result, so
                // the check keeps Add from failing on a duplicate key.
                if (!this.verifiedApiList.ContainsKey(host))
                {
                    this.verifiedApiList.Add(host, result);
                }
            }

            return result;
        }

        private async Task<INasApi> SearchCorrectNasApiAsync(string host, CancellationToken ct)
        {
            foreach (var nasApi in this.nasApiList)
            {
                var isCorrectApi = await nasApi.VerifyAsync(host, ct);

                if (isCorrectApi)
                {
                    return nasApi;
                }
            }

            return null;
        }
    }
}
