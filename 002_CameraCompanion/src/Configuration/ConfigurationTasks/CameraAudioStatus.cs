/*
 * The audio states of a camera; Unknown is listed first, so it is the enum's default value.
 */
namespace CameraCompanion.Configuration.ConfigurationTasks
{
    public enum CameraAudioStatus
    {
        Unknown,
        Enabled,
        Disabled,
        NotSupported,
        OldFirmware
    }
}
