/*
 * Starts one asynchronous recording search per camera for an interval and publishes the running
 * tasks through SearchStarted without awaiting them. Each search reads the camera's cached
 * parameters and clock difference, lists the camera's recordings, turns them into recordings with
 * a stop time and a category, keeps those overlapping the interval and trims overlaps.
 * Cancellation, camera removal, refused credentials and Vapix errors are caught and returned as a
 * result type rather than faulting the task, so listeners can await the tasks and read the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Recordings;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Timeline;

namespace CameraCompanion.Recordings.Private
{
    /// <summary>
    /// Searches the recordings of the site's cameras in an interval: one search per camera, on the camera's
    /// record/list.cgi, started together and handed out (<see cref="SearchStarted"/>) as tasks that the scheduling and the
    /// timeline wait for.
    /// </summary>
    internal class RecordingService : IRecordingService
    {
        private readonly ICameraService cameraService;
        private readonly IDeviceParametersCache parametersCache;
        private readonly IRecordingClient recordingClient;
        private readonly ITimeDifferenceHelper timeDifferenceHelper;
        private readonly IRecordActionRuleNameBuilder actionRuleNameBuilder;
        private readonly ITimeSource timeSource;

        public RecordingService(
            ICameraService cameraService,
            IDeviceParametersCache parametersCache,
            IRecordingClient recordingClient,
            ITimeDifferenceHelper timeDifferenceHelper,
            IRecordActionRuleNameBuilder actionRuleNameBuilder,
            ITimeSource timeSource)
        {
            Parameter.RequiresNotNull(cameraService, "cameraService");
            Parameter.RequiresNotNull(parametersCache, "parametersCache");
            Parameter.RequiresNotNull(recordingClient, "recordingClient");
            Parameter.RequiresNotNull(timeDifferenceHelper, "timeDifferenceHelper");
            Parameter.RequiresNotNull(actionRuleNameBuilder, "actionRuleNameBuilder");
            Parameter.RequiresNotNull(timeSource, "timeSource");

            this.cameraService = cameraService;
            this.parametersCache = parametersCache;
            this.recordingClient = recordingClient;
            this.timeDifferenceHelper = timeDifferenceHelper;
            this.actionRuleNameBuilder = actionRuleNameBuilder;
            this.timeSource = timeSource;
        }

        public event EventHandler<SearchStartedEventArgs> SearchStarted;

        /// <summary>
        /// Returns as soon as the tasks are started. The one token is shared by all cameras, so
        /// canceling it ends every search that is still running with a Canceled result.
        /// </summary>
        public void Search(DateTimeInterval searchInterval, CancellationToken ct)
        {
            Parameter.RequiresNotNull(searchInterval, "searchInterval");

            // The search time is taken once, before any request, so the ongoing recordings of
            // every camera are given a stop time at the same instant.
            var searchTime = timeSource.GetUtcTime();
            // The list is a snapshot, so the tasks cover the cameras present when the search
            // starts.
            var cameras = cameraService.Cameras.ToList();
            Log.Info("Searching the recordings of {0} cameras from {1:o} to {2:o}", cameras.Count, searchInterval.Start, searchInterval.End);

            // ToDictionary calls SearchCameraAsync for each camera straight away, so all searches
            // run at the same time; a repeated camera id would make ToDictionary throw.
            IDictionary<CameraId, Task<RecordingSearchResult>> searchTasks = cameras.ToDictionary(
                camera => camera.Id,
                camera => SearchCameraAsync(camera, searchInterval, searchTime, ct));

            // Copying the event into a local keeps a handler removed between the null check and
            // the call from causing a null call. With no subscriber the tasks still run, but
            // nothing receives their results.
            var handler = SearchStarted;
            if (handler != null)
            {
                handler(this, new SearchStartedEventArgs(searchTasks, searchTime, searchInterval));
            }
        }

        private async Task<RecordingSearchResult> SearchCameraAsync(Camera camera, DateTimeInterval searchInterval, DateTime searchTime, CancellationToken ct)
        {
            try
            {
                var parameters = await parametersCache.GetParametersAsync(camera.Id).ConfigureAwait(false);
                // The parameters cache takes no token, so cancellation is checked here once it
                // returns.
                ct.ThrowIfCancellationRequested();

                // Only a NoContactException from reading the clock escapes; any other Vapix error
                // gives a difference of zero.
                var timeDifference = await GetTimeDifferenceAsync(camera, ct).ConfigureAwait(false);
                var options = new SearchOptions(searchInterval.Start, searchInterval.End, null, null, null, true);
                var found = await recordingClient.ListRecordingsAsync(camera.ToVapixVideoSource(), parameters.IsMultiplePortDevice, options, ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                var vapixCamera = camera.ToVapixCamera(parameters.IsMultiplePortDevice, parameters.IsMultipleViewDevice);
                // Recordings without a start time are dropped. The others are kept only if they
                // overlap the interval, with strict comparisons: for 10:00 to 11:00, a recording
                // from 09:30 to 10:00 is left out and one from 09:30 to 10:05 is kept.
                var recordings = found
                    .Where(recording => recording.StartTime.HasValue)
                    .Select(recording => ToRecording(recording, vapixCamera, searchTime, timeDifference))
                    .Where(recording => recording.StartTime < searchInterval.End && recording.StopTime > searchInterval.Start)
                    .ToList();

                Log.Info("Found {0} recordings of camera {1}", recordings.Count, camera);
                return new RecordingSearchResult(camera.Id, searchInterval, RecordingSplitter.TrimOverlappingRecordings(recordings).ToList());
            }
            catch (OperationCanceledException)
            {
                Log.Info("The recording search of camera {0} was canceled", camera);
                return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.Canceled);
            }
            catch (CameraRemovedException)
            {
                Log.Info("Camera {0} was removed during the recording search", camera);
                // A camera removed during the search is reported as Canceled, the same as a
                // cancellation.
                return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.Canceled);
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn("The recording search of camera {0} was refused: {1}", camera, e.Message);
                return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.InvalidCredentials);
            }
            catch (VapixProtocolException e)
            {
                Log.Warn("The recording search of camera {0} failed: {1}", camera, e.Message);
                return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.VapixError);
            }
            catch (VapixException e)
            {
                // Any Vapix error not caught above is reported as no contact.
                Log.Warn("No contact with camera {0} for the recording search: {1}", camera, e.Message);
                return new RecordingSearchResult(camera.Id, searchInterval, SearchResultType.NoContact);
            }
        }

        private async Task<TimeSpan> GetTimeDifferenceAsync(Camera camera, CancellationToken ct)
        {
            try
            {
                // A NoContactException passes the filter and propagates to the caller.
                return await timeDifferenceHelper.GetTimeDifferenceAsync(camera.ToVapixDevice(), ct).ConfigureAwait(false);
            }
            catch (VapixException e) when (!(e is NoContactException))
            {
                // Reading the clock needs an administrator; ongoing recordings then end at this computer's time.
                Log.Info("Could not read the clock of camera {0}: {1}", camera, e.Message);
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// When the recording has no local start time, its UTC start at offset zero is passed
        /// instead; the helper uses that value only in its warning log.
        /// </summary>
        private Recording ToRecording(VapixRecording recording, VapixCamera camera, DateTime searchTime, TimeSpan timeDifference)
        {
            var startTime = recording.StartTime.Value;
            // A finished recording keeps its stop time. An ongoing one stops at the search time
            // plus the camera's clock difference, but never before its start: with a search at
            // 12:00:00 and the camera 5 s ahead, it stops at 12:00:05.
            var stopTime = timeDifferenceHelper.GetAdjustedStopTime(
                searchTime,
                startTime,
                recording.StartTimeLocal ?? new DateTimeOffset(startTime, TimeSpan.Zero),
                recording.StopTime,
                timeDifference);

            return new Recording(
                recording.RecordingId,
                recording.DiskId,
                recording.Width,
                recording.Height,
                recording.FrameRate,
                startTime,
                stopTime,
                GetCategory(recording.EventId, camera),
                recording.Status,
                recording.Locked);
        }

        /// <summary>
        /// Compares the event id with the rule names built for this camera, in the order motion,
        /// continuous, low; an id that matches none of them gives Unknown.
        /// </summary>
        private RecordingCategory GetCategory(string eventId, VapixCamera camera)
        {
            if (eventId == actionRuleNameBuilder.GetMotionActionRuleName(camera))
            {
                return RecordingCategory.Motion;
            }

            if (eventId == actionRuleNameBuilder.GetContinuousActionRuleName(camera))
            {
                return RecordingCategory.Continuous;
            }

            if (eventId == actionRuleNameBuilder.GetLowActionRuleName(camera))
            {
                return RecordingCategory.Low;
            }

            return RecordingCategory.Unknown;
        }
    }
}
