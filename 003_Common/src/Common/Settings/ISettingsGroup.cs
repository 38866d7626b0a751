/*
 * Contract for a settings group with a Guid Id and a Name.
 */
using System;

namespace Common.Settings
{
    public interface ISettingsGroup
    {
        Guid Id { get; }

        string Name { get; }
    }
}
