namespace CameraCompanion.Recordings.Playback.Scheduling
{
}
