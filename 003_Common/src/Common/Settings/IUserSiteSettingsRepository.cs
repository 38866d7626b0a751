/*
 * A grouped settings repository, given a type of its own.
 */
namespace Common.Settings
{
    public interface IUserSiteSettingsRepository : IGroupedSettingsRepository
    {
    }
}
