/*
 * A product setting holding the default site name as a string; it adds no members.
 */
using Common.Settings;

namespace CameraCompanion.Sites.Private
{
    public interface IDefaultSiteName : IProductSetting<string>
    {
    }
}
