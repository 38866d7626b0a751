/*
 * A readable setting of any type, marked as an application setting.
 */
namespace Common.Settings
{
    public interface IApplicationSetting<T> : IReadSetting<T>
    {
    }
}
