/*
 * An integer setting that is only read, for the camera limit; it adds no members.
 */
using Common.Settings;

namespace CameraCompanion.Sites
{
    public interface ICameraLimitSetting : IReadSetting<int>
    {
    }
}
