/*
 * Contract marked SingleInstance that writes a setting and is given the ISettingsService to use.
 */
using Telvonex.Core.DependencyInjection;

namespace Common.Settings
{
    [SingleInstance]
    public interface ISetting
    {
        void WriteSetting();

        void SetSettingsService(ISettingsService settingsService);
    }
}
