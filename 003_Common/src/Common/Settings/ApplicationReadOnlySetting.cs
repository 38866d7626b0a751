/*
 * A read-only setting with a default value, marked as an application setting.
 */
namespace Common.Settings
{
    public class ApplicationReadOnlySetting<T> : ReadSetting<T>, IApplicationSetting<T>
    {
        public ApplicationReadOnlySetting(T defaultValue) : base(defaultValue)
        {
        }
    }
}
