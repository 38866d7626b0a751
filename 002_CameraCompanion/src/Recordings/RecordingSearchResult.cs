using CameraCompanion.Cameras;
using Telvonex.Core.Contracts;
using CameraCompanion.Recordings.Timeline;
using System.Collections.Generic;

namespace CameraCompanion.Recordings
{
    /// <summary>
    /// Holds the result of a recording search.
    /// </summary>
    public class RecordingSearchResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingSearchResult"/> class.
        /// </summary>
        /// <param name="cameraId">The camera ID.</param>
        /// <param name="searchInterval">The search interval.</param>
        /// <param name="resultType">Type of the result.</param>
        public RecordingSearchResult(CameraId cameraId, DateTimeInterval searchInterval, SearchResultType resultType)
        {
            // Only the interval is checked; cameraId is stored as given.
            Parameter.RequiresNotNull(searchInterval);

            this.CameraId = cameraId;
            this.SearchInterval = searchInterval;
            this.ResultType = resultType;
            // Starts with an empty list so FoundRecordings is never null, even when no recordings
            // were passed.
            this.FoundRecordings = new List<Recording>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingSearchResult"/> class.
        /// </summary>
        /// <param name="cameraId">The camera ID.</param>
        /// <param name="searchInterval">The search interval.</param>
        /// <param name="recordings">The recordings.</param>
        public RecordingSearchResult(CameraId cameraId, DateTimeInterval searchInterval, IList<Recording> recordings)
        {
            Parameter.RequiresNotNull(searchInterval);
            Parameter.RequiresNotNull(recordings);

            this.CameraId = cameraId;
            this.SearchInterval = searchInterval;
            // Passing recordings always means an Ok result. The list reference is stored as given,
            // so later changes the caller makes to it show up here.
            this.ResultType = SearchResultType.Ok;
            this.FoundRecordings = recordings;
        }

        /// <summary>
        /// Gets the camera ID.
        /// </summary>
        public CameraId CameraId { get; private set; }

        /// <summary>
        /// Gets the search result type.
        /// </summary>
        public SearchResultType ResultType { get; private set; }

        /// <summary>
        /// Gets the found recordings.
        /// </summary>
        public IList<Recording> FoundRecordings { get; private set; }

        /// <summary>
        /// Gets the search interval.
        /// </summary>
        public DateTimeInterval SearchInterval { get; private set; }
    }
}
