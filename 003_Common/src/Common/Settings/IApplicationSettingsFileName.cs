/*
 * A string product setting, given a type of its own.
 */
namespace Common.Settings
{
    public interface IApplicationSettingsFileName : IProductSetting<string>
    {
    }
}
