/*
 * A settings repository, given a type of its own and adding nothing.
 */
namespace Common.Settings
{
    public interface IUserSettingsRepository : ISettingsRepository
    {
    }
}
