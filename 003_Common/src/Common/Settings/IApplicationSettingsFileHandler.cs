/*
 * A settings file handler, given a type of its own.
 */
namespace Common.Settings
{
    public interface IApplicationSettingsFileHandler : ISettingsFileHandler
    {
    }
}
