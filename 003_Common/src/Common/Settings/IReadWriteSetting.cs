/*
 * Redeclares Value with new to add a setter, so code typed as IReadSetting<T> still sees only the
 * getter.
 */
namespace Common.Settings
{
    public interface IReadWriteSetting<T> : IReadSetting<T>
    {
        new T Value { get; set; }
    }
}
