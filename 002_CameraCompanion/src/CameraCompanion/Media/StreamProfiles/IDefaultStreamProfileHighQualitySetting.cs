/*
 * Read-only setting giving the default high-quality stream profile.
 */
using Common.Settings;

namespace CameraCompanion.Media.StreamProfiles
{
    public interface IDefaultStreamProfileHighQualitySetting : IReadSetting<DefaultStreamProfile>
    {
    }
}
