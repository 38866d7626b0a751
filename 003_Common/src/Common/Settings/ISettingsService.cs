/*
 * Contract marked SingleInstance that reads and writes values of IReadSetting<T> settings; reads
 * also take a default value.
 */
using Telvonex.Core.DependencyInjection;

namespace Common.Settings
{
    [SingleInstance]
    public interface ISettingsService
    {
        T ReadSetting<T>(IReadSetting<T> setting, T defaultValue);

        void WriteSetting<T>(IReadSetting<T> setting, T value);
    }
}
