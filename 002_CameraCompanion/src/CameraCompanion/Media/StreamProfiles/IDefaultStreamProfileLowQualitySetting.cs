/*
 * Read-only setting giving the default low-quality stream profile.
 */
using Common.Settings;

namespace CameraCompanion.Media.StreamProfiles
{
    public interface IDefaultStreamProfileLowQualitySetting : IReadSetting<DefaultStreamProfile>
    {
    }
}
