/*
 * Kinds of timeline tick; Unknown is first, so it is the zero default.
 */
namespace CameraCompanion.Recordings.Timeline.Private
{
    internal enum TimelineTickType
    {
        Unknown,
        WithText,
        WithoutText,
        InFuture
    }
}
