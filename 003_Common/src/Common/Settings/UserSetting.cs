/*
 * A read-write setting with a default value, seen as a user setting.
 */
namespace Common.Settings
{
    public class UserSetting<T> : ReadWriteSetting<T>, IUserSetting<T>
    {
        public UserSetting(T defaultValue) : base(defaultValue)
        {
        }
    }
}
