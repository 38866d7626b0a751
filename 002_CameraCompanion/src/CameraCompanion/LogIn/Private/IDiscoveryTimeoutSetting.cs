/*
 * Read-only integer setting for discovery, also exposed as a TimeSpan timeout.
 */
using System;
using Common.Settings;

namespace CameraCompanion.LogIn.Private
{
    public interface IDiscoveryTimeoutSetting : IReadSetting<int>
    {
        TimeSpan Timeout { get; }
    }
}
