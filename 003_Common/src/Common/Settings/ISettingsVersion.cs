/*
 * A product setting holding an integer, given a type of its own.
 */
namespace Common.Settings
{
    public interface ISettingsVersion : IProductSetting<int>
    {
    }
}
