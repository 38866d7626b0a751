/*
 * Contract that serializes a named value of type T to a string and deserializes a T from xmlValue.
 */
namespace Common.Settings
{
    public interface ISettingsSerializer
    {
        string Serialize<T>(string settingsName, T value);

        T Deserialize<T>(string xmlValue);
    }
}
