/*
 * Holds the stream profile parameter name used in action rules; its value matches
 * StreamProfileParameter in MediaUrlDefinitions.
 */
namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal static class StreamOptionsStrings
    {
        internal const string StreamProfileNameParameter = "streamprofile";
    }
}
