/*
 * Read-only string setting: the name given to the motion window.
 */
using Common.Settings;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1
{
    public interface IMotionWindowNameSetting : IReadSetting<string>
    {
    }
}
