/*
 * A readable setting of any type, given a type of its own.
 */
namespace Common.Settings
{
    public interface IUserSiteSetting<T> : IReadSetting<T>
    {
    }
}
