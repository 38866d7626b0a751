/*
 * Extends ISettingsRepository with calls that set, rename and remove settings groups, each keyed
 * by a Guid.
 */
using System;

namespace Common.Settings
{
    public interface IGroupedSettingsRepository : ISettingsRepository
    {
        void SetSettingsGroup(Guid id, string name);

        void RenameSettingsGroup(Guid id, string newGroupName);

        void RemoveSettingsGroup(Guid id);
    }
}
