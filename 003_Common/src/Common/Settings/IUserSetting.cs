/*
 * A readable setting of any type, marked as a user setting.
 */
namespace Common.Settings
{
    public interface IUserSetting<T> : IReadSetting<T>
    {
    }
}
