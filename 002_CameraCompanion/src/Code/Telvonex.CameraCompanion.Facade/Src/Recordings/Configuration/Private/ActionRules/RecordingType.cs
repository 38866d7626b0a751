/*
 * Kinds of recording, from continuous to motion and custom triggers; Unknown is the zero default.
 */
namespace CameraCompanion.Recordings.ActionRules
{
    public enum RecordingType
    {
        Unknown,
        Continuous,
        VideoMotion,
        PirMotion,
        CustomTrigger,
        Vmd2,
        Vmd3
    }
}
