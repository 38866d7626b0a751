/*
 * Typed setting that adds a DefaultValue and a read-only Value of type T to the ISetting members.
 */
namespace Common.Settings
{
    public interface IReadSetting<T> : ISetting
    {
        T DefaultValue { get; }

        T Value { get; }
    }
}
