/*
 * Maps the outcome of a camera's recording search to the scheduler's result. A successful search
 * is split by whether it found recordings, and each other listed search result maps to the
 * scheduler result of the same name.
 */
using System.ComponentModel;

namespace CameraCompanion.Recordings.Playback.Scheduling
{
    /// <summary>
    /// What a camera's recording search gives the scheduler: recordings to schedule, none, or why the search failed.
    /// </summary>
    internal static class SchedulerResultConverter
    {
        public static SchedulerResult ToSchedulerResult(SearchResultType searchResultType, bool hasRecordings)
        {
            switch (searchResultType)
            {
                case SearchResultType.Ok:
                    // Only Ok is split in two, so the scheduler can tell an empty successful
                    // search from a failed one.
                    return hasRecordings ? SchedulerResult.RecordingsFound : SchedulerResult.NoRecordingsFound;
                case SearchResultType.None:
                    return SchedulerResult.None;
                case SearchResultType.NoContact:
                    return SchedulerResult.NoContact;
                case SearchResultType.InvalidCredentials:
                    return SchedulerResult.InvalidCredentials;
                case SearchResultType.VapixError:
                    return SchedulerResult.VapixError;
                case SearchResultType.Canceled:
                    return SchedulerResult.Canceled;
                case SearchResultType.Incapable:
                    return SchedulerResult.Incapable;
                default:
                    // Any value outside the listed members, such as an undefined number cast to
                    // the enum, throws instead of getting a default result.
                    throw new InvalidEnumArgumentException("searchResultType", (int)searchResultType, typeof(SearchResultType));
            }
        }
    }
}
