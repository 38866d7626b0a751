/*
 * Outcome codes for a scheduling attempt, covering found recordings, connection, credential and
 * Vapix errors.
 */
namespace CameraCompanion.Recordings.Playback;

public enum SchedulerResult
{
    None,
    RecordingsFound,
    NoRecordingsFound,
    NoContact,
    InvalidCredentials,
    VapixError,
    Canceled,
    Incapable
}
