/*
 * A readable setting of any type, given a type of its own.
 */
namespace Common.Settings
{
    public interface IApplicationSiteSetting<T> : IReadSetting<T>
    {
    }
}
